/*
 * Reads a command name from the first argument and hands the other arguments to the utility for
 * that command: spreadsheet, Word and HTML conversion work. A fixed table of type names is built
 * first and passed only to the four tagging conversions (TC, FSTemplate, FSExcelTagging,
 * FSTagging). Any exception a command throws ends the run with only its message written to the
 * console, including one from reading an argument that was not given.
 */
using SpireDemo01.Utils;

namespace SpireDemo01
{
    internal class Program
    {
        static void Main(string[] args)
        {
            // Each key is a type name ending in ItemType, and each value is one of two kinds.
            // Text, date, boolean and similar types map to nonNumeric. Monetary, decimal, shares,
            // percent and other number types map to nonFraction.
            var dic = new Dictionary<string, string>
            {
                { "stringItemType", "nonNumeric" },
                { "textBlockItemType", "nonNumeric" },
                { "dateItemType", "nonNumeric" },
                { "booleanItemType", "nonNumeric" },
                { "durationItemType", "nonNumeric" },
                { "domainItemType", "nonNumeric" },
                { "companyTypeItemType", "nonNumeric" },
                { "trueOrFalseItemType", "nonNumeric" },
                { "PreferredLanguageForFutureCorrespondenceItemType", "nonNumeric" },
                { "monetaryItemType", "nonFraction" },
                { "decimalItemType", "nonFraction" },
                { "pureItemType", "nonFraction" },
                { "sharesItemType", "nonFraction" },
                { "perShareItemType", "nonFraction" },
                { "percentItemType", "nonFraction" },
                { "areaItemType", "nonFraction" },
            };
            try
            {
                // With no arguments, args[0] throws and the catch prints the message. A command
                // that matches no case does nothing and prints nothing.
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
                        // These three analysis calls get the command name itself as their first
                        // argument, followed by args[1] and args[2].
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
                        // args[1] is passed as both the first and the third argument.
                        AnalysisWord.ConvertWordToHtml(args[1], args[2], args[1]);
                        break;
                    case "TC":
                        // These four calls need at least ten arguments. They read indexes 2, 8, 5,
                        // 7 and 9 in that order, with the program's base folder between the last
                        // two.
                        GenerateTCTaggingTool.ConvertToXHtml(args, dic, args[2], args[8], args[5], args[7], AppContext.BaseDirectory, args[9]);
                        break;
                    case "FSTemplate":
                        GenerateFSTemplateTool.ConvertToXHtml(args, dic, args[2], args[8], args[5], args[7], AppContext.BaseDirectory, args[9]);
                        break;
                    case "FSExcelTagging":
                        GenerateFSExcelTaggingTool.ConvertTaggingToolFsToXHtml(args, dic, args[2], args[8], args[5], args[7], AppContext.BaseDirectory, args[9]);
                        break;
                    case "FSTagging":
                        GenerateFSTaggingTool.ConvertTaggingToolFsToXHtml(args, dic, args[2], args[8], args[5], args[7], AppContext.BaseDirectory, args[9]);
                        break;
                }
            }
            catch (Exception e)
            {
                // Write, not WriteLine, so the message is printed without a line break.
                Console.Write(e.Message);
            }
        }
    }
}
