/*
 * Maps one workbook cell position to a taxonomy element and its dimension details; colstatus is
 * compared with 1 and 2 by versionControl.
 */
namespace SpireDemo01.Model
{
    public class AnalysisTaxonomy
    {
        public int sheetindex { get; set; }

        public int rowindex { get; set; }

        public int columnindex { get; set; }

        public int colstatus { get; set; }

        public string elementid { get; set; }

        public string cellname { get; set; }

        public string heading { get; set; }

        public int periodtype { get; set; }

        public string axis { get; set; }

        public string member { get; set; }

        public bool isdimension { get; set; }
        /// <summary>
        /// Both bounds default to -1, so an entry with neither set has equal bounds, and
        /// versionControl merges a range only when they differ.
        /// </summary>
        public int startPos { get; set; } = -1; 
        public int endPos { get; set; } = -1; 
        public string currenty { get; set; }
        public string axisMember{ get; set; }
        public string ukey { get; set; }
        public string fkey { get; set; }
    }
}
