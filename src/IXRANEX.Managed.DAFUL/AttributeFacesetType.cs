/*
 * Holds a faceset attribute's mode, Index or Color, and for the color subclass a serialized list
 * of int colors; changing Type or assigning ColorList marks the attribute modified, and the color
 * constructor switches the mode to Color after the base constructor has set Index.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public abstract class AttributeFacesetTypeBase : AttributeBase
    {
        private FacesetType m_Type;


        public enum FacesetType { Index, Color };


        public AttributeFacesetTypeBase()
        {
            this.Type = FacesetType.Index;
        }

        public FacesetType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                // SetModified runs only when the value differs, but the assignment after it is not
                // under the if and runs every time.
                if (m_Type != value) this.SetModified(); m_Type = value;
            }
        }
    }

    [Serializable]
    public class AttributeFacesetTypeColor : AttributeFacesetTypeBase
    {
        private List<int> m_lstColor;


        public AttributeFacesetTypeColor()
        {
            this.Type = FacesetType.Color;
            this.m_lstColor = new List<int>();
        }

        [XmlArray("ColorList")]
        [XmlArrayItem(typeof(int), ElementName = "Color")]
        public List<int> ColorList
        {
            get
            {
                return m_lstColor;
            }
            set
            {
                // Any assignment marks the attribute modified, even the same list; adding to the
                // list in place does not.
                this.SetModified(); m_lstColor = value;
            }
        }
    }
}
