/*
 * Holds helpers that turn raw field values into display labels, map industry names from English to
 * Chinese, classify an IRD number into one of two form codes, escape a company name for markup,
 * join fragment values and turn a letter code into a character. The members share no state and can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SpireDemo01.Model;

namespace SpireDemo01.Utils;

public static class CommonUtil
{
    /// <summary>
    /// The first matching type wins, and an unknown type returns value unchanged. For
    /// trueOrFalseItemType, "Yes" is lowercased to "yes" and gives "T | True". booleanItemType does
    /// not lowercase its value, so "True" matches on its capital "T", and the two opinion phrases
    /// must match their exact case.
    /// </summary>
    public static string GetEnumValue(string type, string value)
    {
        if (type == "companyTypeItemType")
        {
            if (value.Contains("1"))
            {
                return "01 | Corporation";
            }

            return "02 | Person Other Than Corporation";
        }

        if (type == "trueOrFalseItemType")
        {
            value = value.ToLower();
            if (value.Contains("1")
                || value.Contains("true")
                || value.Contains("yes")
                || value == "t"
                || value == "disclaimer of opinion"
                || value == "adverse opinion")
            {
                return "T | True";
            }

            return "F | False";
        }

        if (type == "PreferredLanguageForFutureCorrespondenceItemType")
        {
            // Only a value that contains "1" or is exactly "English" maps to 英文. Every other
            // value, including "english", maps to 中文.
            if (value.Contains("1") || value == "English")
            {
                return "英文";
            }

            return "中文";
        }

        if (type == "booleanItemType")
        {
            if (value.Contains("1")
                || value.Contains("true")
                || value.ToLower().Contains("yes")
                || value.Contains("T")
                || value == "Disclaimer of opinion"
                || value == "Adverse opinion")
            {
                return "是";
            }

            return "否";
        }


        else
            return value;
    }

    /// <summary>
    /// Maps English industry section names to their Chinese labels. Lookups are exact and
    /// case-sensitive.
    /// </summary>
    public static Dictionary<string, string> allKeys = new()
    {
        { "Agriculture, forestry and fishing", "農業、林業及漁業" },
        { "Mining and quarrying", "採礦及採石" },
        { "Manufacturing", "製造" },
        { "Electricity and gas supply", "電力及燃氣供應" },
        { "Water supply; sewerage, waste management and remediation activities", "自來水供應；污水處理、廢棄物管理及污染防治活動" },
        { "Construction", "建造" },
        { "Import/export, wholesale and retail trades", "進出口貿易、批發及零售業" },
        { "Transportation, storage, postal and courier services", "運輸、倉庫、郵政及速遞服務" },
        { "Accommodation and food service activities", "住宿及膳食服務活動" },
        { "Information and communications", "資訊及通訊" },
        { "Financial and insurance activities", "金融及保險活動" },
        { "Real estate activities", "地產活動" },
        { "Professional, scientific and technical activities", "專業、科學及技術活動" },
        { "Administrative and support service activities", "行政及支援服務活動" },
        { "Public administration", "公共行政" },
        { "Education", "教育" },
        { "Human health and social work activities", "人類保健及社會工作活動" },
        { "Arts, entertainment and recreation", "藝術、娛樂及康樂活動" },
        { "Other service activities", "其他服務活動" },
        { "Work activities within domestic households", "家庭住戶內部工作活動" },
        { "Activities of extraterritorial organisations and bodies", "享有治外法權的組織及團體活動" },
        { "No business activities", "沒有經營業務" },
    };

    /// <summary>
    /// Only the first two characters are used. "TR" gives BIR51 and "TP" gives BIR52. Otherwise the
    /// prefix is read as a number: 1–26 except 25 gives BIR51, and 31–98 except 79 gives BIR52.
    /// Numbers outside both ranges, or input shorter than two characters, return an empty string. A
    /// non-numeric prefix other than "TR" or "TP" makes Convert.ToInt32 throw FormatException.
    /// </summary>
    public static string GetAdditionInfoIsBir52(string irdNumber)
    {
        if (!string.IsNullOrEmpty(irdNumber) && irdNumber.Length >= 2)
        {
            var numberPrefix = irdNumber.Substring(0, 2);
            if (numberPrefix == "TR")
            {
                return "BIR51";
            }

            if (numberPrefix == "TP")
            {
                return "BIR52";
            }


            var number = Convert.ToInt32(irdNumber.Substring(0, 2));
            if (number >= 1 && number <= 26 && number != 25)
            {
                return "BIR51";
            }

            if (number >= 31 && number <= 98 && number != 79)
            {
                return "BIR52";
            }
        }

        return "";
    }

    public static void GetEscapeEntity(BasicInfoEntity basicInfoEntity)
    {
        // The ampersand is replaced first so that the entities added afterwards are not escaped
        // again. "A&B<C" becomes "A&amp;B&lt;C".
        basicInfoEntity.tc_CompanyName = basicInfoEntity.tc_CompanyName
            .Replace("&", "&amp;")
            .Replace("<","&lt;")
            .Replace(">","&gt;");
    }

    /// <summary>
    /// A null list returns null and an empty list returns an empty string. Otherwise each ChildV's
    /// v is appended in list order.
    /// </summary>
    public static string GetCompleteValue(List<ChildV> list)
    {
        var textBuilder = new StringBuilder();

        if (list == null)
        {
            return null;
        }
        else
        {
            foreach (var childV in list)
            {
                textBuilder.Append(childV.v);
            }

            return textBuilder.ToString();
        }
    }

    /// <summary>
    /// Only 65–90, the ASCII uppercase range, give a character, so 65 returns "A" and 90 returns
    /// "Z". Any other number returns an empty string.
    /// </summary>
    public static string NunToChar(int number)
    {
        if (number >= 65 && number <= 90)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] bytestr = new byte[] { (byte)number };
            return ascii.GetString(bytestr);
        }
        else
            return "";
    }
}
