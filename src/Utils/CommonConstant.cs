/*
 * Holds shared lookup data, namely a base namespace string, an ordered list of field names and a
 * year-keyed date table. It also has small helpers to read a publish date from a JSON file, return
 * a fixed current year and normalise a date string to day/month/year order. None of the members
 * depend on one another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace SpireDemo01.Utils;

public static class CommonConstant
{
    
    /// <summary>
    /// The whole file is read and parsed as a JSON object, so a root that is not an object makes
    /// the parse throw. A missing "publishDate" property returns null instead of throwing.
    /// </summary>
    public static string GetPublishDate(string jsonFilePath)
    {
        // 读取JSON文件
        string jsonText = File.ReadAllText(jsonFilePath);

        // 解析JSON文件
        JObject json = JObject.Parse(jsonText);

        // 获取publishDate属性的值
        return json["publishDate"]?.ToString();
    }

    /// <summary>
    /// A fixed constant is returned, not the clock's year.
    /// </summary>
    public static int GetCurrentYear()
    {
        return 2025;
    }

    /// <summary>
    /// Null or whitespace input throws ArgumentException. Trimmed input that matches yyyy-MM-dd or
    /// dd/MM/yyyy exactly is reformatted as dd/MM/yyyy, and any other input comes back unchanged
    /// instead of raising an error.
    /// </summary>
    public static string ConvertToDdMmYyyy(string inputDate)
    {
        if (string.IsNullOrWhiteSpace(inputDate))
            throw new ArgumentException("Date can not be null", nameof(inputDate));

        string[] acceptedFormats = { "yyyy-MM-dd", "dd/MM/yyyy" };

        if (DateTime.TryParseExact(
                inputDate.Trim(),
                acceptedFormats,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var parsed))
        {
            return parsed.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
        else
            return inputDate;
    }


    /// <summary>
    /// This is a public static field that is not readonly, so any caller can reassign it.
    /// </summary>
    public static string url = "http://xbrl.ird.gov.hk/taxonomy/";

    /// <summary>
    /// An ordered list of field names. Every entry except the last carries the tc_ prefix.
    /// </summary>
    public static string[] basicInfoArray =
    [
        "tc_CompanyName",
        "tc_IRDFileNumber",
        "tc_YearOfAssessment",
        "tc_ForeignCurrencyUsed",
        "tc_ConversionRate",
        "tc_HongKongStandardIndustrialClassificationCode",
        "tc_PrincipalProductOrServiceDifferentFromThatPreviouslyReported",
        "tc_PreferredLanguageForFutureCorrespondence",
        "tc_AccountingDateDifferentFromThatOfLastYear",
        "tc_ReasonsForTheChangeOfAccountingDate",
        "tc_PrincipalActivity",
        "tc_PrincipalProductOrService",
        "tc_AccountingPeriod",
        "tc_AccountingPeriodStartDate",
        "tc_AccountingPeriodEndDate",
        "tc_NonResidentRoyaltyPaymentS15",
        "tc_DeemedAssessableProfitsNonResident",
        "tc_ShipOwner",
        "tc_ConcessionaryTaxRateTermDebtInstrument",
        "tc_ConcessionaryTaxRateSpecialBusiness",
        "tc_TaxReliefDTA",
        "tc_AdvanceRuling",
        "tc_DebtTreatmentABSOriginatorBondIssuer",
        "tc_DeductionRegulatoryCapitalSecurityDistribution",
        "tc_PermanentEstablishmentInHongKongOfANonHongKongResidentPerson",
        "tc_TransactionsWithOtherPartsOfTheNonHongKongResidentPerson",
        "tc_EligibleCarriedInterestSchedule16D",
        "tc_AuditRequirement",
        "tc_AuditAdverseOpinionDisclaimer",
        "tc_NameOfAuditor",
        "tc_PrivateCompany",
        "tc_ShareholderChange",
        "tc_Amalgamation",
        "tc_AnyForeignCurrency",
        "tc_GrossIncome",
        "areyouAccounts"
    ];

    /// <summary>
    /// Keyed by a four-digit year string. Each value is a yyyy-MM-dd string that falls in the
    /// following year.
    /// </summary>
    public static Dictionary<string, string> taxonomyDic = new()
    {
        { "2021", "2022-04-01" },
        { "2022", "2023-04-01" },
        { "2023", "2024-04-01" },
        { "2024", "2025-04-01" },
    };
}
