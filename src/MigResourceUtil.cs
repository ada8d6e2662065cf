/*
 * Wraps one shared resource library for localized strings and images. Constructing an instance
 * points the resource center at a language directory and loads ZwMigRes.dll into a static field.
 * Every static getter then reads from that field. Until a constructor has run, each getter returns
 * an empty string or null without touching the library. GetBitmapSource builds on GetBitmap: it
 * converts the GDI+ bitmap to a WPF BitmapSource through a GDI handle and frees that handle after
 * the copy.
 */
using System;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows;
using System.Drawing;
using System.Runtime.InteropServices;
using ZwRibbonBase;

namespace WelroVex
{
    /// <summary>
    /// 加载对应的资源
    /// 实际加载有如下优先级：
    /// 1、ZwCAD安装目录下，传进来的资源语言目录，比如“...\Program\it-IT”
    /// 2、ZwCAD安装目录下，ZWRes.dll资源库默认语言的目录，比如“...\Program\en-US”
    /// 3、exe所在目录下，资源语言目录
    /// 4、当前使用的xml中的默认语言
    /// 另外，文件必须复制到指定目录下，压缩的资源dll 在wpf中无法使用
    /// </summary>
    public class MigResourceUtil
    {
        /// <summary>
        /// 资源文件所在的dll
        /// </summary>
        protected static IResource mMigResDll = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sLang">语言</param>
        public MigResourceUtil(string sLang)
        {
            //初始化资源目录，并加载完所有资源dll
            ZwWpfHelp.m_ResCenter.SetResourceFilesDirectory(sLang);
            // The static library is reassigned on each construction, so the most recently
            // constructed language serves all static callers from then on.
            mMigResDll = ZwWpfHelp.m_ResCenter.CreateResourceLibrary("ZwMigRes.dll", true , "ZwMigRes");
        }
        /// <summary>
        /// 根据资源ID 获取字符串
        /// </summary>
        /// <param name="sResID"></param>
        /// <returns></returns>
        public static string GetString(string sResId)
        {
            // With no library loaded, the result is an empty string rather than null, so callers
            // can use it directly as text.
            if (null == mMigResDll) return "";
            return mMigResDll.getResourceString(sResId);
        }
        
        /// <summary>
        /// GDI call that releases the HBITMAP that GetHbitmap allocates in GetBitmapSource.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        /// <summary>
        /// 获取icon
        /// </summary>
        /// <param name="sID">资源ID</param>
        /// <param name="sSize">icon大小</param>
        /// <returns></returns>
        public static Icon GetIcon(string sID, System.Drawing.Size sSize)
        {
            // Both image getters cast the library result with as, so an object of another type
            // comes back as null instead of throwing.
            if (null == mMigResDll) return null;
            return mMigResDll.getResourceIcon(sID, sSize) as Icon;
        }
        /// <summary>
        /// 获取图片对象
        /// </summary>
        /// <param name="sID"></param>
        /// <param name="sSize"></param>
        /// <returns></returns>
        public static Bitmap GetBitmap(string sID, System.Drawing.Size sSize)
        {
            if (null == mMigResDll)return null;
            return mMigResDll.getResourceBitmap(sID, sSize) as Bitmap;
        }
        /// <summary>
        /// 获得图片，提供给wpf使用
        /// </summary>
        /// <param name="sIDs">图片的辨别id</param>
        /// <returns></returns>
        public static ImageSource GetWpfIco(string icoName)
        {
            if (null == mMigResDll) return null;
            // The size is fixed at 16 by 16 whatever the caller needs. The as cast yields null if
            // the returned object is not an ImageSource.
            return mMigResDll.getResourceIcon(icoName, new System.Drawing.Size(16, 16)) as ImageSource;
        }
        /// <summary>
        /// 获取某个资源的对象
        /// </summary>
        /// <param name="resName">资源名称</param>
        /// <returns></returns>
        public static Object GetObject(string resName)
        {
            if (null == mMigResDll) return null;
            // A null or empty name returns null before the library is queried.
            if (string.IsNullOrEmpty(resName) ) return null;

            // The returned object is the string resource for that name.
            return mMigResDll.getResourceString(resName);
        }
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="sID">图片ID</param>
        /// <param name="sSize">存储大小</param>
        /// <returns></returns>
        public static System.Windows.Media.Imaging.BitmapSource GetBitmapSource(string sID, System.Drawing.Size sSize)
        {
            // Null from GetBitmap covers both an unloaded library and an unknown ID.
            Bitmap bmpImage = GetBitmap(sID, sSize);
            if (null == bmpImage) return null;
            // GetHbitmap creates a new GDI bitmap handle owned by this method, which must be
            // released with DeleteObject.
            IntPtr result   =	bmpImage.GetHbitmap();
            if (IntPtr.Zero == result) return null;
            System.Windows.Media.Imaging.BitmapSource bs =
                System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(result, IntPtr.Zero, Int32Rect.Empty,
                                                                          System.Windows.Media.Imaging.BitmapSizeOptions.
                                                                              FromEmptyOptions());
            // CreateBitmapSourceFromHBitmap has already copied the pixels, so the handle can be
            // deleted here. Without this call, each invocation would leave one GDI object
            // allocated.
            DeleteObject(result);
            return bs;
        }
    }
}
