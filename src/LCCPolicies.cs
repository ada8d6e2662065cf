using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;
using ZwXML;
using ZwXMLWin;
using IOPath = System.IO.Path;

namespace WelroVex
{
    /// <summary>
    /// 云端没有同步包(路径为空或文件不存在)时本地为准，否则不作判断。
    /// </summary>
    public class ZCSFileExistsPolicy : ILCCPolicy
    {
        private string m_packPath = string.Empty;

        public ZCSFileExistsPolicy(string packPath)
        {
            m_packPath = packPath;
        }

        public eLCCResult Adjudge()
        {
            if (string.IsNullOrEmpty(m_packPath) || !File.Exists(m_packPath))
            {
                return eLCCResult.LocalWin;
            }
            // DrawGame means this policy has no opinion, so Justice goes on to ask the next
            // policy.
            return eLCCResult.DrawGame;
        }
    }

    /// <summary>
    /// 以本地证据文件(上次同步时的时间戳和配置注册表 XML)判断本地和云端谁更新。
    /// 同步包没有可读的时间戳 -> CloudBroken；没有证据文件 -> NotSure；
    /// 只有云端更新 -> CloudWin；只有本地注册表改变 -> LocalWin；两者都变 -> NotSure；都没变 -> DrawGame。
    /// </summary>
    public class LocalEvidencePolicy : ILCCPolicy
    {
        private string m_evidencePath = string.Empty;
        private string m_packPath = string.Empty;
        private string m_profileRegistryEntry = string.Empty;

        /// <param name="evidencePath">本地证据文件 zcsstatexml.evd</param>
        /// <param name="packPath">云端同步包</param>
        /// <param name="profileRegistryEntry">当前产品的配置注册表项</param>
        /// <param name="migrationConfig">迁移的文件类型(比较只看配置注册表，不需要它)</param>
        public LocalEvidencePolicy(string evidencePath, string packPath, string profileRegistryEntry, FileType migrationConfig)
        {
            m_evidencePath = evidencePath;
            m_packPath = packPath;
            m_profileRegistryEntry = profileRegistryEntry;
        }

        public eLCCResult Adjudge()
        {
            DateTime? cloudStamp = null;
            if (!string.IsNullOrEmpty(m_packPath) && File.Exists(m_packPath))
            {
                using (FileStream packStream = File.Open(m_packPath, FileMode.Open, FileAccess.Read))
                {
                    // Stream.Null discards the payload. Only the stamp read from the pack is
                    // needed here.
                    cloudStamp = ZCSTimeStampHelper.RemoveTimeStampAndWriteTo(packStream, Stream.Null);
                }
            }
            // This is checked before the evidence file, so an unreadable pack gives CloudBroken
            // even when no evidence exists.
            if (cloudStamp == null || !cloudStamp.HasValue)
            {
                return eLCCResult.CloudBroken;
            }

            if (string.IsNullOrEmpty(m_evidencePath) || !File.Exists(m_evidencePath))
            {
                return eLCCResult.NotSure;
            }

            DateTime? evidenceStamp = null;
            string evidenceXML = null;
            using (FileStream evidenceStream = File.Open(m_evidencePath, FileMode.Open, FileAccess.Read))
            {
                using (MemoryStream xmlStream = new MemoryStream())
                {
                    // The stamp is stripped from the front of the evidence file and the remaining
                    // registry XML is copied into xmlStream.
                    evidenceStamp = ZCSTimeStampHelper.RemoveTimeStampAndWriteTo(evidenceStream, xmlStream);
                    if (evidenceStamp == null || !evidenceStamp.HasValue)
                    {
                        return eLCCResult.NotSure;
                    }
                    // Rewind after the copy, or ReadToEnd would start at the end and return
                    // nothing.
                    xmlStream.Position = 0;
                    using (StreamReader reader = new StreamReader(xmlStream, Encoding.UTF8, true))
                    {
                        evidenceXML = reader.ReadToEnd();
                    }
                }
            }

            // This must be produced the same way as the evidence XML, because the two texts are
            // compared ordinally, character for character.
            string currentXML = ReadProfileRegistryXML();
            if (currentXML == null)
            {
                return eLCCResult.NotSure;
            }

            // Only a strictly newer cloud stamp counts as a change. An equal stamp means the pack
            // is the one recorded in the evidence.
            bool cloudChanged = cloudStamp.Value > evidenceStamp.Value;
            bool localChanged = !string.Equals(currentXML, evidenceXML, StringComparison.Ordinal);

            if (cloudChanged && localChanged)
                return eLCCResult.NotSure;
            if (cloudChanged)
                return eLCCResult.CloudWin;
            if (localChanged)
                return eLCCResult.LocalWin;
            return eLCCResult.DrawGame;
        }

        /// <summary>
        /// 与 SilentOperation.UpdateTimeStamp 相同的方式把当前配置注册表写成 XML 文本。
        /// </summary>
        /// <returns>XML 文本；注册表项不存在时为 null</returns>
        private string ReadProfileRegistryXML()
        {
            // With no entry there is nothing to compare, and Adjudge turns the null into NotSure.
            if (string.IsNullOrEmpty(m_profileRegistryEntry))
                return null;

            // GetTempFileName creates an empty file on disk. The finally block deletes it on every
            // path, including the early null return.
            string strTmpXMLFile = IOPath.GetTempFileName();
            try
            {
                using (RegistryKey rk = ZwWinBase.SystemRegistry.OpenRegistry(m_profileRegistryEntry, true, false))
                {
                    if (rk == null)
                        return null;

                    using (ZwXML.Document xmlDoc = new ZwXML.Document(new SystemRegistryValidatorFactory()))
                    {
                        using (SystemRegisterDeserializer deserialize = new SystemRegisterDeserializer(rk))
                        {
                            xmlDoc.Deserialize(deserialize);
                        }
                        using (XMLFileSerializer serializer = new XMLFileSerializer(strTmpXMLFile))
                        {
                            xmlDoc.Serialize(serializer);
                        }
                    }
                }
                using (StreamReader reader = new StreamReader(strTmpXMLFile, Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
            finally
            {
                if (File.Exists(strTmpXMLFile))
                {
                    File.Delete(strTmpXMLFile);
                }
            }
        }
    }

    /// <summary>
    /// 依次询问各项判断，第一个作出判断(非 DrawGame)的为准；都不判断时为 DrawGame。
    /// </summary>
    public class Justice
    {
        private IEnumerable<ILCCPolicy> m_policies = null;

        public Justice(IEnumerable<ILCCPolicy> policies)
        {
            m_policies = policies;
        }

        public eLCCResult Adjudge()
        {
            if (m_policies == null)
                return eLCCResult.DrawGame;

            foreach (ILCCPolicy policy in m_policies)
            {
                if (policy == null)
                    continue;

                eLCCResult result = policy.Adjudge();
                if (result != eLCCResult.DrawGame)
                    return result;
            }
            return eLCCResult.DrawGame;
        }
    }
}
