/*
 * Keeps a simulation configuration as XML text so that an undo history can put it back as the
 * active configuration. RegisterConfigurationModified takes a snapshot of a configuration and
 * passes a new event to the history, but only when the document accepts events. Undo and Redo both
 * call Swap. Swap exchanges the stored XML with the document's current active configuration, so
 * each call reverses the one before it. Two static helpers convert a configuration to XML with
 * XmlSerializer and back again, and both return null on failure.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace IXRANEX.Managed.DAFUL.History
{
    /// <summary>
    /// シミュレーション条件の新規追加、シミュレーション条件の削除を
    /// Undo、Redo 処理できるように実装したイベント。
    /// </summary>
    public class ConfigurationEvent : IXRANEX.Managed.History.HistoryEvent
    {
        /// <summary>
        /// XML of the configuration that the next Swap makes active; after each Swap it holds the
        /// XML of the configuration that was just replaced.
        /// </summary>
        private string m_strConfig;
        /// <summary>
        /// ドキュメント解析クラス。
        /// </summary>
        private DocumentAnalysis m_doc;
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="strConfig"></param>
        /// <param name="doc"></param>
        public ConfigurationEvent(string strConfig, IXRANEX.Managed.Document doc)
        {
            m_strConfig = strConfig;
            // The cast gives null when doc is not a DocumentAnalysis, and Swap reads m_doc on
            // every call.
            m_doc = doc as DocumentAnalysis;
        }

        /// <param name="bReserveReferenceCount"></param>
        protected override void Clear(bool bReserveReferenceCount)
        {
            m_strConfig = string.Empty;
        }

        protected override void Undo(IXRANEX.Managed.History.HistoryEventArgs args)
        {
            // Undo and Redo perform the same exchange: with A stored and B active, Undo leaves A
            // active and stores B, and a following Redo swaps them back.
            Swap();
        }

        protected override void Redo(IXRANEX.Managed.History.HistoryEventArgs args)
        {
            Swap();
        }

        private void Swap()
        {
            Managed.Simulation.Configuration configOld = m_doc.ActiveSimulationConfiguration;
            // The outgoing configuration is serialized before RemoveConfiguration, so its state is
            // kept for the next Swap.
            string strConfig =
                SerializeConfiguration( m_doc.ActiveSimulationConfiguration );
            m_doc.RemoveConfiguration(m_doc.ActiveSimulationConfiguration);
            m_doc.ActiveSimulationConfiguration = DeserializeConfiguration(m_strConfig);
            // disabled entities and toolkit settings do not travel in the XML
            m_doc.ActiveSimulationConfiguration.PostDeserialize(configOld);
            // The configuration is registered with the document only after PostDeserialize has
            // copied state over from the old configuration.
            m_doc.AddConfiguration(m_doc.ActiveSimulationConfiguration);
            m_strConfig = strConfig;
        }
        /// <summary>
        /// シミュレーション条件変更からイベントへ通知する必要のある
        /// メソッド。
        /// </summary>
        /// <param name="config">変更のあったシミュレーション条件</param>
        public static void RegisterConfigurationModified(
            Managed.Simulation.Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            Managed.Document doc = config.Document;
            if(IXRANEX.Managed.History.DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
            {
                // The snapshot is taken when this method is called, so the event holds the
                // configuration as it was at that moment.
                string strConfig = ConfigurationEvent.SerializeConfiguration(config);
                IXRANEX.Managed.History.DocumentCategoryAddRemoveEventBase.AddEventCore(doc,
                    new ConfigurationEvent(strConfig, doc));
            }
        }

        internal static string SerializeConfiguration( 
            IXRANEX.Managed.Simulation.Configuration config )
        {
            StringWriter stringWriter = new StringWriter();
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(IXRANEX.Managed.Simulation.Configuration));
                serializer.Serialize(stringWriter, config);

                return stringWriter.ToString();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
                // A failure is written to the trace output and reaches the caller as null rather
                // than as an exception.
                return null;
            }
            finally
            {
                stringWriter.Close();
            }
        }
        //デシリアライズ
        internal static IXRANEX.Managed.Simulation.Configuration DeserializeConfiguration(string strConfig)
        {
            TextReader stringReader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(IXRANEX.Managed.Simulation.Configuration));
                stringReader = new StringReader(strConfig);
                // The as cast yields null if the XML holds another type; any exception is traced
                // and also yields null.
                return serializer.Deserialize(stringReader) as Managed.Simulation.Configuration;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
                return null;
            }
        }
    }
}
