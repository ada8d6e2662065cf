/*
 * A WPF window that stands in for the standard message box, with localized button labels. The
 * constructors fill in text and caption. DisplayButtons shows the subset of four buttons matching
 * the requested MessageBoxButton and focuses the default one, and DisplayImage converts a system
 * icon into a WPF image. Each click handler stores its answer in Result and closes the window, so
 * callers read Result once the window is gone. Closing the window any other way leaves Result at
 * its default, MessageBoxResult.None.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace WelroVex
{
    /// <summary>
    /// Interaction logic for ZwWPFMessageBox.xaml
    /// </summary>

    public partial class ZwWPFMessageBox : Window
    {
        #region 属性
        /// <summary>
        /// These text properties map straight onto controls from the XAML, so they must only be
        /// used after InitializeComponent has run.
        /// </summary>
        internal string Caption
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }
        internal string Message
        {
            get
            {
                return TextBlock_Message.Text;
            }
            set
            {
                TextBlock_Message.Text = value;
            }
        }
        internal string OkButtonText
        {
            get
            {
                // Getters return the label content as text; DisplayButtons always places strings
                // there.
                return Label_Ok.Content.ToString();
            }
            set
            {
                Label_Ok.Content = value;
            }
        }
        internal string CancelButtonText
        {
            get
            {
                return Label_Cancel.Content.ToString();
            }
            set
            {
                Label_Cancel.Content = value;
            }
        }
        internal string YesButtonText
        {
            get
            {
                return Label_Yes.Content.ToString();
            }
            set
            {
                Label_Yes.Content = value;
            }
        }

        internal string NoButtonText
        {
            get
            {
                return Label_No.Content.ToString();
            }
            set
            {
                Label_No.Content = value;
            }
        }
        public MessageBoxResult Result { get; set; }
        #endregion
        #region 构造函数
        /// <summary>
        /// Message-only form: no icon, a caption from the resources and a single OK button.
        /// </summary>
        internal ZwWPFMessageBox(string message)
        {
            InitializeComponent();
            this.Message = message;
            this.Image_MessageBox.Visibility = Visibility.Hidden;
            this.Caption = MigResourceUtil.GetString("WelroVex");
            this.DisplayButtons(MessageBoxButton.OK);

        }
        internal ZwWPFMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            InitializeComponent();
            this.Message = message;
            this.Caption = caption;
            // The image starts hidden, and DisplayImage then makes it visible. Every
            // MessageBoxImage, including None, maps to some icon, so this form always shows one.
            this.Image_MessageBox.Visibility = Visibility.Hidden;
            //MessageBoxButton
            this.DisplayButtons(button);
            //MessageBoxImage
            this.DisplayImage(image);
        }
        #endregion
        #region 方法
        /// <summary>
        /// All four labels are set whatever buttons are shown. Hidden keeps the layout space of
        /// unused buttons, unlike Collapsed. OK and any unlisted value fall to the OK-only default.
        /// YesNoCancel, for example, shows Yes, No and Cancel and focuses Yes.
        /// </summary>
        private void DisplayButtons(MessageBoxButton button)
        {
            this.OkButtonText = MigResourceUtil.GetString("OKButton");
            this.CancelButtonText = MigResourceUtil.GetString("CancelButton");
            this.YesButtonText = MigResourceUtil.GetString("YesButton");
            this.NoButtonText = MigResourceUtil.GetString("NoButton");
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    Button_OK.Visibility = Visibility.Visible;
                    Button_OK.Focus();
                    Button_Cancel.Visibility = Visibility.Visible;
                    Button_Yes.Visibility = Visibility.Hidden;
                    Button_No.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.YesNo:
                    Button_Yes.Visibility = Visibility.Visible;
                    Button_Yes.Focus();
                    Button_No.Visibility = Visibility.Visible;
                    Button_OK.Visibility = Visibility.Hidden;
                    Button_Cancel.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxButton.YesNoCancel:
                    Button_Yes.Visibility = Visibility.Visible;
                    Button_Yes.Focus();
                    Button_No.Visibility = Visibility.Visible;
                    Button_Cancel.Visibility = Visibility.Visible;
                    Button_OK.Visibility = Visibility.Hidden;
                    break;
                default:
                    Button_OK.Visibility = Visibility.Visible;
                    Button_OK.Focus();
                    Button_Yes.Visibility = Visibility.Hidden;
                    Button_No.Visibility = Visibility.Hidden;
                    Button_Cancel.Visibility = Visibility.Hidden;
                    break;
            }
        }
        /// <summary>
        /// Error and Stop share the value of Hand, and Warning shares the value of Exclamation, so
        /// they pick those icons. Asterisk, Information and any unlisted value use the information
        /// icon.
        /// </summary>
        private void DisplayImage(MessageBoxImage image)
        {
            System.Drawing.Icon messageBoxIcon;
            switch (image)
            {
                case MessageBoxImage.Exclamation:
                    messageBoxIcon = System.Drawing.SystemIcons.Exclamation;
                    break;
                case MessageBoxImage.Hand:
                    messageBoxIcon = System.Drawing.SystemIcons.Hand;
                    break;
                case MessageBoxImage.Asterisk:
                    messageBoxIcon = System.Drawing.SystemIcons.Information;
                    break;
                case MessageBoxImage.Question:
                    messageBoxIcon = System.Drawing.SystemIcons.Question;
                    break;
                default:
                    messageBoxIcon = System.Drawing.SystemIcons.Information;
                    break;
            }

            Image_MessageBox.Source = ToImageSource(messageBoxIcon);
            this.Image_MessageBox.Visibility = Visibility.Visible;
        }
        #endregion

        #region 事件
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Each handler records its answer before closing, so Result is already set when the
            // window closes.
            this.Result = MessageBoxResult.OK;
            this.Close();
        }
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }
        private void Button_Yes_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }
        private void Button_No_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }
        #endregion
        #region HELP
        private ImageSource ToImageSource(System.Drawing.Icon icon)
        {
            // Copies the icon's handle into a WPF bitmap. Int32Rect.Empty takes the whole icon,
            // and the empty size options keep its own size.
            return Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
        #endregion


    }
}//namespace
