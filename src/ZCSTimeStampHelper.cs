using System;
using System.IO;
using System.Text;

namespace WelroVex
{
    /// <summary>
    /// 云同步包和本地证据文件(zcsstatexml.evd)的时间戳。
    /// 布局：8 字节标识 "ZCSSTAMP"(ASCII)，8 字节 UTC 时间的 Ticks(Int64，小端)，其后是原内容。
    /// 没有该标识的流(如普通 zip、过短的文件)视为没有时间戳。
    /// </summary>
    public static class ZCSTimeStampHelper
    {
        private static readonly byte[] sMagic = Encoding.ASCII.GetBytes("ZCSSTAMP");
        private const int sTicksLength = 8;

        /// <summary>
        /// 先写入时间戳，再写入 source 从当前位置起的全部内容。
        /// </summary>
        /// <returns>写入的时间戳(UTC)；失败时为 null</returns>
        public static DateTime? AddTimeStampAndWriteTo(Stream source, DateTime utcTime, Stream destination)
        {
            if (source == null || destination == null)
                return null;

            try
            {
                // Local times are converted to UTC. Utc and Unspecified values are only relabelled
                // as UTC, and their clock value is kept unchanged.
                DateTime stamp = utcTime.Kind == DateTimeKind.Local
                    ? utcTime.ToUniversalTime()
                    : DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);

                destination.Write(sMagic, 0, sMagic.Length);
                byte[] ticks = BitConverter.GetBytes(stamp.Ticks);
                // The tick field is stored little-endian on every host, so a file written on one
                // byte order reads back on the other.
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(ticks);
                }
                destination.Write(ticks, 0, ticks.Length);
                // Copies from the source's current position, so the caller must position it first.
                // The stamp is returned only after the flush succeeds.
                source.CopyTo(destination);
                destination.Flush();
                return stamp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 读出时间戳，把其后的内容写入 destination。
        /// </summary>
        /// <returns>读出的时间戳(UTC)；source 没有可读的时间戳或失败时为 null(此时不写 destination)</returns>
        public static DateTime? RemoveTimeStampAndWriteTo(Stream source, Stream destination)
        {
            if (source == null || destination == null)
                return null;

            try
            {
                byte[] header = new byte[sMagic.Length + sTicksLength];
                int read = 0;
                // Read may return fewer bytes than requested, so this loops until all 16 header
                // bytes have arrived. A stream ending sooner counts as unstamped.
                while (read < header.Length)
                {
                    int count = source.Read(header, read, header.Length - read);
                    if (count <= 0)
                        return null;
                    read += count;
                }

                for (int i = 0; i < sMagic.Length; i++)
                {
                    if (header[i] != sMagic[i])
                        return null;
                }

                byte[] ticks = new byte[sTicksLength];
                Array.Copy(header, sMagic.Length, ticks, 0, sTicksLength);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(ticks);
                }
                long value = BitConverter.ToInt64(ticks, 0);
                // Tick counts outside the DateTime range are rejected so the constructor below
                // cannot throw. On this path the source has already lost its header and nothing is
                // written.
                if (value < DateTime.MinValue.Ticks || value > DateTime.MaxValue.Ticks)
                    return null;

                source.CopyTo(destination);
                destination.Flush();
                return new DateTime(value, DateTimeKind.Utc);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
