/*
 * Holds a company's basic filing fields as plain strings with no validation or conversion, so
 * dates, rates and amounts such as tc_ConversionRate and tc_GrossIncome keep whatever text was
 * assigned to them.
 */
namespace SpireDemo01.Model
{
    public class Essential
    {
        public string tc_CompanyName { get; set; }
        public string tc_IRDFileNumber { get; set; }
        public string tc_YearOfAssessment { get; set; }
        public string tc_PrincipalBusinessActivity { get; set; }
        public string tc_HongKongStandardIndustrialClassificationCode { get; set; }
        public string tc_PreferredLanguageForFutureCorrespondence { get; set; }
        public string tc_AccountingDateDifferentFromThatOfLastYear { get; set; }
        public string tc_ReasonsForTheChangeOfAccountingDate { get; set; }
        public string tc_AccountingPeriodStartDate { get; set; }
        public string tc_AccountingPeriodEndDate { get; set; }
        public string tc_CurrencyUsed { get; set; }
        public string tc_ConversionRate { get; set; }
        public string tc_GrossIncome { get; set; }
        /// <summary>
        /// Unlike every other member here, this name has no tc_ prefix.
        /// </summary>
        public string anyforeigncurrency { get; set; }
    }
}
