/*
 * Holds an eigenvalue-analysis parameter object and the path of a linear result passed to that
 * analysis, and records a modification whenever either is set. The parameter gets this attribute
 * as its owning link container on construction and again after deserialization.
 * InitializeForShiftValue switches off automatic shift and penalty for documents whose major
 * version is below 6.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeEigenvalueAnalysisParameter : AttributeBase
    {
        /// <summary>
        /// Private auto-properties hold the state; the public properties wrap them to add
        /// SetModified and the XML element names.
        /// </summary>
        private EigenvalueAnalysisParameter Parameter { get; set; }
        private string LinearResultPath { get; set; }

        /// <summary>
        /// 固有値解析パラメータ。
        /// </summary>
        [XmlElement("Parameter")]
        public EigenvalueAnalysisParameter EigenParameter
        {
            get
            {
                return Parameter;
            }
            set
            {
                SetModified();
                Parameter = value;
            }
        }

        /// <summary>
        /// 固有値解析に渡される線形解析の結果方向のパスを指定する。
        /// </summary>
        [XmlElement("LinearResultPath")]
        public string ResultPath 
        {
            get
            {
                return LinearResultPath;
            }
            set
            {
                SetModified();
                LinearResultPath = value;
            }
        }

        public AttributeEigenvalueAnalysisParameter() : base()
        {
            Parameter = new EigenvalueAnalysisParameter();
            Parameter.OwnerLinkContainer = this;
            LinearResultPath = string.Empty;
        }

        /// <summary>
        /// The parameter's own hook runs first, and then its owner is set back to this attribute.
        /// This matters because deserialization can replace Parameter through the EigenParameter
        /// setter, which does not set the owner.
        /// </summary>
        public override void OnDeserializationAttribute()
        {
            Parameter.OnDeserializationAttribute();
            Parameter.OwnerLinkContainer = this;
        }

        /// <summary>
        /// The major version is the text before the first '.' in VersionInfo. "5.2.1" gives 5,
        /// which turns off auto shift and auto penalty, while "6.0" or text such as "x.1" leaves
        /// them alone. A null document, an empty version, or any exception (which is traced and
        /// swallowed) also leaves them alone.
        /// </summary>
        public void InitializeForShiftValue(Document3D doc3D)
        {
            try
            {
                if (null != doc3D)
                {
                    string ver = doc3D.VersionInfo;
                    if (false == string.IsNullOrEmpty(ver))
                    {
                        string[] split = ver.Split('.');
                        if (0 < split.Length)
                        {
                            int mainVer = 0;
                            if (true == int.TryParse(split[0], out mainVer))
                            {
                                if (6 > mainVer)
                                {
                                    Parameter.IsUseAutoShift = false;
                                    Parameter.IsUseAutoPenalty = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }
    }
}
