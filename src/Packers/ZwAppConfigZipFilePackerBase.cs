/*
 * Packs configuration output into a ZIP archive on disk. Setting ZipFileName resolves the path and
 * creates or overwrites the file. It then makes that file the MediaStream and opens a fresh
 * ZipOutputStream over it, closing any earlier one. The ZipStream getter otherwise creates the
 * stream lazily over MediaStream. CompressLevel reads and writes the level through that stream.
 * EndPacking closes the archive and then disposes the packer, so nothing may be written after it.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Windows;
using FileSystem = ZwWinBase.FileSystem;

namespace WelroVex.Packers
{
    /// <summary>
    /// 配置文件打包器基类：压缩包文件
    /// </summary>
    public abstract class ZwAppConfigZipFilePackerBase
        : ZwAppConfigPackerBase
    {
        private ZipOutputStream m_zipStream = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZwAppConfigZipFilePackerBase(ZwCadMigrateContext ctx, string zipFileName, ProgressService prService)
            :base (ctx, prService)
        {
            ZipFileName = zipFileName;
        }

        public override int CompressLevel
        {
            get
            {
                // Reading ZipStream here may create the stream, or throw if no MediaStream is set
                // yet.
                if (ZipStream != null) return ZipStream.GetLevel();
                else return 0;
            }
            set
            {
                if (ZipStream != null)
                {
                    // The value is clamped to ZIP's 0–9 range, so 12 becomes 9 and -3 becomes 0.
                    if (value < 0) value = 0;
                    if (value > 9) value = 9;
                    ZipStream.SetLevel(value);
                }
            }
        }

        /// <summary>
        /// ZIP压缩流
        /// </summary>
        public ZipOutputStream ZipStream
        {
            get
            {
                //尚未创建压缩流
                if (m_zipStream == null )
                {
                    //没有指定输出流
                    if (this.MediaStream == null) throw new InvalidOperationException("no output stream was specified");
                    // The stream wraps MediaStream using the buffer size sBufferSize.
                    m_zipStream = new ZipOutputStream(this.MediaStream, sBufferSize);
                }

                //返回压缩流实例
                return m_zipStream;
            }
        }

        /// <summary>
        /// ZIP压缩包文件名
        /// </summary>
        public string ZipFileName
        {
            set
            {
                //验证文件路径有效性
                FileSystem.Path.ValidateFilePath(value);

                //转换为绝对路径
                string fileName = value;
                // A relative name is turned into an absolute path before the file is created.
                if (FileSystem.Path.IsRelativePath(fileName)) fileName = FileSystem.Path.GetAbsolutePath(fileName);

                //创建文件流。不管是否已经存在都直接覆盖。
                var fsOut = FileSystem.File.CreateFile(fileName);
                // MediaStream is switched to the new file before the old zip stream is closed, so
                // later writes go to the new file.
                this.MediaStream = fsOut;

                //关闭原有的ZIP压缩流
                if (m_zipStream != null) m_zipStream.Close();

                //创建新的ZIP压缩流
                m_zipStream = new ZipOutputStream(fsOut, sBufferSize);
            }
        }

        protected override void BeginPacking()
        {
        }

        protected override void EndPacking()
        {
            // Closing finishes the archive by writing its central directory, which must happen
            // before Dispose releases the packer.
            this.ZipStream.Close();

            this.Dispose();
        }
    }
}
