// Stands in for Spire.Doc, which no package registry here serves: only the members SpireDemo01 calls, handing on to NPOI's XWPF.
using System.Drawing;
using System.Reflection;
using NPOI.OpenXmlFormats.Wordprocessing;
using Spire.Doc.Documents;
using Spire.Doc.Formatting;

namespace Spire.Doc.Fields
{
    public class TextRange : DocumentObject
    {
        private static readonly MethodInfo ShallowCopy =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal TextRange(CT_R r) : base(DocumentObjectType.TextRange, r)
        {
        }

        public TextRange(Document doc) : this(new CT_R())
        {
        }

        private CT_R R => (CT_R)Xml;

        /// <summary>
        /// Only a setter in this stub; Spire.Doc's TextRange.Text can also be read.
        /// </summary>
        public string Text
        {
            set
            {
                R.Items.Clear();
                R.ItemsElementName.Clear();
                var t = R.AddNewT();
                t.Value = value;
                t.space = "preserve";
            }
        }

        public CharacterFormat CharacterFormat => new(R.rPr ??= new CT_RPr());

        public void ApplyCharacterFormat(CharacterFormat format)
        {
            R.rPr = (CT_RPr)ShallowCopy.Invoke(format.Props, null);
        }
    }

    /// <summary>A hyperlink (w:hyperlink), the only field read.</summary>
    public class Field : DocumentObject
    {
        internal Field(CT_Hyperlink1 link, string url, string text) : base(DocumentObjectType.Field, link)
        {
            Url = url;
            FieldText = text;
        }

        internal string Url { get; }
        internal DocumentObject End { get; } = new(DocumentObjectType.FieldMark, null);
        /// <summary>
        /// This stub always gives FieldHyperlink, as it reads only w:hyperlink fields; Spire.Doc
        /// gives each field's own type.
        /// </summary>
        public FieldType Type => FieldType.FieldHyperlink;
        public string FieldText { get; }
    }

    public class DocPicture : DocumentObject
    {
        internal DocPicture(CT_R r) : base(DocumentObjectType.Picture, r)
        {
        }
    }
}

namespace Spire.Doc.Fields.OMath
{
    public class OfficeMath : DocumentObject
    {
        internal OfficeMath(object math) : base(DocumentObjectType.OfficeMath, math)
        {
        }
    }
}

namespace Spire.Doc.Formatting
{
    public class CharacterFormat
    {
        internal CharacterFormat(CT_RPr props)
        {
            Props = props;
        }

        internal CT_RPr Props { get; }

        public UnderlineStyle UnderlineStyle
        {
            set => Props.u = new CT_Underline { val = Enum.Parse<ST_Underline>(value.ToString(), true) };
        }

        public Color TextColor
        {
            set => Props.color = new CT_Color { val = $"{value.R:X2}{value.G:X2}{value.B:X2}" };
        }
    }
}
