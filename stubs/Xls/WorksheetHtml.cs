// PLACEHOLDER until issue 3 lands: SaveToHtml and SaveToFile are written by the Excel-to-HTML work.
using Spire.Xls.Core.Spreadsheet;

namespace Spire.Xls
{
    public partial class Worksheet
    {
        public void SaveToHtml(string fileName, HTMLOptions options) => throw new NotImplementedException();
    }

    public partial class Workbook
    {
        public void SaveToFile(string fileName, ExcelVersion version) => throw new NotImplementedException();
    }
}
