/*
 * One vibration mode entry (eigenvalue, damping, use flag) for modal settings, plus static readers
 * that pull eigenvalues, a node count, level lists and ten mass-property values out of a binary
 * DFMF file. All three public readers call ReadDFMF with ref outputs. Its mode flag selects
 * whether eigenvalues or level data are read, and each public method keeps only the outputs it
 * needs. A mode can also be rendered as a <Mode> XML fragment through XmlSerializer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class ModeForMFModal
    {
        public ModeForMFModal()
        {
            // The default mode has zero eigenvalue and damping but is marked as used, unlike the
            // one-argument constructor, which marks a zero eigenvalue unused.
            Eigenvalue = 0.0;
            Damping = 0.0;
            Use = true;
        }
        public ModeForMFModal( double dEigenvalue )
        {
            // Negative eigenvalues are clamped to zero. Damping is 0.003 times the eigenvalue, so
            // 200.0 gives 0.6, and the mode is used only for a nonzero eigenvalue.
            if ( dEigenvalue < 0 )
                dEigenvalue = 0.0;
            Eigenvalue = dEigenvalue;
            Damping = 0.003 * dEigenvalue;
            if ( Eigenvalue != 0 )
                Use = true;
            else
                Use = false;
        }
        public ModeForMFModal( double dEigenvalue, double dDamping, bool bUse )
        {
            // Uses the same clamping, but damping and the use flag are taken as given.
            if ( dEigenvalue < 0 )
                dEigenvalue = 0.0;
            Eigenvalue = dEigenvalue;
            Damping = dDamping;
            Use = bUse;
        }
        public String GetXMLInformation()
        {
            try
            {
                // Serializes this object into memory, rewinds, reads the text back and reparses
                // it, so the serializer's root element can be replaced by <Mode> around the same
                // child elements. Any failure is traced and an empty string is returned.
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer( this.GetType() );
                MemoryStream memoryStream = new MemoryStream();
                xmlSerializer.Serialize( memoryStream, this );
                XmlTextWriter xmlTextWriter = new XmlTextWriter( memoryStream, System.Text.Encoding.UTF8 );
                memoryStream.Seek( 0, SeekOrigin.Begin );
                TextReader textReader = new StreamReader( memoryStream );
                String stemp = textReader.ReadToEnd();

                xmlTextWriter.Close();

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(stemp);
                System.Text.StringBuilder wholeXMLElement = new System.Text.StringBuilder();
                wholeXMLElement.Append("<Mode>");
                wholeXMLElement.Append(xmlDocument.DocumentElement.InnerXml);
                wholeXMLElement.Append("</Mode>");
                return wholeXMLElement.ToString();
            }
            catch ( System.Exception ex )
            {
                System.Diagnostics.Trace.WriteLine( ex.ToString() );
                return String.Empty;
            }
        }
        /// <summary>
        /// Node count and level list returned by GetDFMFInfo.
        /// </summary>
        public struct DFMFUIInfo
        {
            int m_nNode;
            int[] m_arnLevel;
            public DFMFUIInfo( int nNode, int[] arnLevel )
            {
                m_nNode = nNode;
                m_arnLevel = arnLevel;
            }
            public int NumNode
            {
                get { return m_nNode; }
            }
            public int[] Levels
            {
                get { return m_arnLevel; }
            }
        }
        private static void ReadDFMF( String strDFMFFile, bool bMode, ref double[] ardEig, ref int nNode, ref int[] arnLevel, ref double[] ardMassProp )
        {
            // The reader and the stream are closed in the finally block whether reading succeeds
            // or throws.
            FileStream fileStream = new FileStream( strDFMFFile, FileMode.Open, FileAccess.Read );
            BinaryReader binaryReader = new BinaryReader( fileStream );
            try
            {
                char[] carMagicNumber = new char[ 4 ];
                binaryReader.Read( carMagicNumber, 0, 4 );

                // Versions below 1 are rejected. Versions below 2000000000 are shifted up by a
                // fixed offset, so every later threshold comparison uses one scale.
                uint nVersion = (uint)binaryReader.ReadInt32();
                if ( 1 > nVersion )
                    throw new System.Exception( Utility.Resource.GetText( "ID_MESH_VersionErrorOfFEModalFile" ) );
                //2010年以前のバージョン（初代）
                if (2000000000 > nVersion)
                    nVersion += 2019000000;

                // Read only to advance past the field; the value is not used afterwards.
                int nSizeOfInt = binaryReader.ReadInt32();
                // Only versions from 2013102350 upward are read; older ones throw the version
                // error.
                if ( 2013102350 <= nVersion )
                {
                    // Each header entry is a 10-character tag followed by an Int64; the tags are
                    // read into the buffer and ignored. Stored section positions are shifted by
                    // 22, held as doubles and cast back to long when seeking.
                    carMagicNumber = new char[ 10 ];
                    binaryReader.Read( carMagicNumber, 0, 10 );
                    long lCount = binaryReader.ReadInt64();
                    binaryReader.Read( carMagicNumber, 0, 10 );
                    double dPosNode = (double)binaryReader.ReadInt64() + 22/*10+10+2*/;       // Node情報のバイト位置
                    binaryReader.Read( carMagicNumber, 0, 10 );
                    lCount = binaryReader.ReadInt64();
                    binaryReader.Read( carMagicNumber, 0, 10 );
                    double dPosMassProp = (double)binaryReader.ReadInt64() + 22/*10+10+2*/;   // 慣性特性の情報のバイト位置
                    binaryReader.Read( carMagicNumber, 0, 10 );
                    double dPosEigen = (double)binaryReader.ReadInt64() + 22/*10+10+2*/;      // 固有値の情報のバイト位置

                    // Without bMode, the matrix header fields are skipped to reach the
                    // level-section position; the NONZERO entry is present only from version
                    // 2014070451.
                    if ( !bMode )
                    {
                        binaryReader.Read( carMagicNumber, 0, 10 );                 // 行列初期化バイト数            
                        binaryReader.ReadInt64();

                        binaryReader.Read( carMagicNumber, 0, 10 );                 // 行列NR数
                        binaryReader.ReadInt64();

                        binaryReader.Read( carMagicNumber, 0, 10 );                 // 行列NC数
                        binaryReader.ReadInt64();

                        if ( 2014070451 <= nVersion )
                        {
                            binaryReader.Read( carMagicNumber, 0, 10 );                 // 行列NONZERO数
                            binaryReader.ReadInt64();
                        }

                        binaryReader.Read( carMagicNumber, 0, 10 );                 // 行列SRTFLAG
                        binaryReader.ReadInt64();

                        binaryReader.Read( carMagicNumber, 0, 10 );                 // 行列SYMTYPE
                        binaryReader.ReadInt64();

                        binaryReader.Read( carMagicNumber, 0, 10 );                 // 行列ISMSR                        
                        double dPosLevel = (double)binaryReader.ReadInt64() + 22 /*10+10+2*/;     // level情報のバイト位置
                        binaryReader.BaseStream.Seek( (long)dPosLevel, SeekOrigin.Begin );
                        // From version 2016013060 the level section starts with a count followed
                        // by that many ints; earlier files hold a single level value.
                        if ( 2016013060 <= nVersion )
                        {
                            int nLevel = binaryReader.ReadInt32();
                            arnLevel = new int[ nLevel ];
                            for ( int nLv = 0; nLv < nLevel; nLv++ )
                                arnLevel[ nLv ] = binaryReader.ReadInt32();
                        }
                        else
                            arnLevel = new int[] { binaryReader.ReadInt32() };

                        // モデルの節点数が必要な場合のみ
                        binaryReader.BaseStream.Seek( (long)dPosNode, SeekOrigin.Begin );    // Nodeの位置に
                        nNode = binaryReader.ReadInt32();
                    }
                    else
                    {
                        binaryReader.BaseStream.Seek( (long)dPosNode, SeekOrigin.Begin );    // Nodeの位置に
                        // When reading modes, the eigenvalue count is the int directly after the
                        // node count; the values themselves are doubles read from the eigenvalue
                        // section.
                        nNode = binaryReader.ReadInt32();

                        int nEigen = binaryReader.ReadInt32();
                        ardEig = new double[ nEigen ];
                        binaryReader.BaseStream.Seek( (long)dPosEigen, SeekOrigin.Begin );    // 固有値情報の位置に
                        for ( int nEig = 0; nEig < nEigen; ++nEig )
                            ardEig[ nEig ] = binaryReader.ReadDouble();
                    }
                    //慣性特性情報を取得
                    binaryReader.BaseStream.Seek( (long)dPosMassProp, SeekOrigin.Begin );    // 慣性特性の情報の位置に
                    // Both paths finish by reading exactly ten doubles from the mass-property
                    // section.
                    ardMassProp = new double[ 10 ];
                    for ( int nMp = 0; nMp < 10; ++nMp )
                        ardMassProp[ nMp ] = binaryReader.ReadDouble();
                }
                else
                {
                    throw new System.Exception( Utility.Resource.GetText( "ID_MESH_VersionErrorOfFEModalFile" ) );
                }
            }
            finally
            {
                if ( binaryReader != null )
                    binaryReader.Close();
                if ( fileStream != null )
                    fileStream.Close();
                binaryReader = null;
                fileStream = null;
            }
        }
        /// <summary>
        /// Only the mass-property array is returned; the other outputs are discarded.
        /// </summary>
        public static double[] GetMassPropFromDFMFFile( String strDFMFFile )
        {
            double[] ardEig = null;
            int nNode = 0;
            int[] arnLevel = null;
            double[] ardMassProp = null;
            ReadDFMF( strDFMFFile, false, ref ardEig, ref nNode, ref arnLevel, ref ardMassProp );
            return ardMassProp;
        }
        public static ModeForMFModal[] GetModesFromDFMFFile( String strDFMFFile )
        {
            double[] ardEig = null;
            int nNode = 0;
            int[] arnLevel = null;
            double[] ardMassProp = null;
            ReadDFMF( strDFMFFile, true, ref ardEig, ref nNode, ref arnLevel, ref ardMassProp ); 
            // Builds one mode per eigenvalue with the one-argument constructor, then switches off
            // anything below 1.0. For example, 0.5 yields damping 0.0015 with Use false, while 1.0
            // stays in use.
            int nLength = ardEig.Length;
            ModeForMFModal[] ardModes = new ModeForMFModal[nLength];
            for ( int nMode = 0; nMode < nLength; ++nMode )
            {
                double dEigen = ardEig[ nMode ];
                ardModes[ nMode ] = new ModeForMFModal( dEigen );
                if ( 1.0 > dEigen )
                    ardModes[ nMode ].Use = false;
            }
            return ardModes;
        }
        public static ModeForMFModal.DFMFUIInfo GetDFMFInfo( String strDFMFFile )
        {
            double[] ardEig = null;
            int nNode = 0;
            int[] arnLevel = null;
            double[] ardMassProp = null;
            ReadDFMF( strDFMFFile, false, ref ardEig, ref nNode, ref arnLevel, ref ardMassProp );  
            // Each level is decremented in place, turning file values counted from 1 into
            // zero-based ones; for example, {1, 3} becomes {0, 2}.
            int nStokeCount = arnLevel.Length;
            for ( int nStroke = 0; nStroke < nStokeCount; ++nStroke )
                --arnLevel[ nStroke ];      // infoの値は１から始まるが、EOSHALでは０から始まっている
            return new DFMFUIInfo( nNode, arnLevel );
        }
        // Mode情報
        public double Eigenvalue { get; set; }
        public double Damping { get; set; }
        public bool Use { get; set; }
    }
}
