using SpireDemo01.Utils;

namespace SpireDemo01
{
    internal class Program
    {
        static void Main(string[] args)
        {
            try
            {
                switch (args[0])
                {
                    case "SaveExcel":
                        ExcelUtils.SaveExcel(args);
                        break;
                    case "AnalysisMerge":
                        Console.Write(ExcelUtils.AnalysisMerge(args));
                        break;
                    case "DeleteHideOrGroupRowOrColumn":
                        AnalysisExcel.DeleteHideOrGroupRowOrColumn(args[1]);
                        break;
                    case "DeleteRowOrColumn":
                        AnalysisExcel.DeleteRowOrColumn(args[0], args[1], args[2]);
                        break;
                    case "AnalysisTaggingtool":
                        AnalysisExcel.AnalysisTaggingtool(args[0], args[1], args[2]);
                        break;
                    case "AnalysisSheetName":
                        AnalysisExcel.AnalysisSheetName(args[0], args[1], args[2]);
                        break;
                    case "AnalysisMandatoryInfo":
                        AnalysisExcel.AnalysisMandatoryInfo(args[0], args[1], args[2]);
                        break;
                    case "versionControl":
                        versionControl.ConvertToXHtml(args);
                        break;
                    case "ExcelToHtml":
                        AnaliseFsExcel.ConverToHtml(args);
                        break;
                    case "WordToHtml":
                        AnalysisWord.ConvertWordToHtml(args[1], args[2], args[1]);
                        break;
                }
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
        }
    }
}
