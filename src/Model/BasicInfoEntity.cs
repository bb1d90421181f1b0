/*
 * A flat set of string properties, one per basic-information field, each with a tc_ prefix; it has
 * no defaults, parsing or checks, so every value, whether a date, rate, amount or yes/no answer,
 * is stored and returned exactly as the string it was given.
 */
namespace SpireDemo01.Model
{
    public class BasicInfoEntity
    {
        public string tc_CompanyName { get; set; }
        public string tc_IRDFileNumber { get; set; }
        /// <summary>
        /// Every property starts null until assigned, so a consumer must treat an unset field and
        /// an empty string as two different cases.
        /// </summary>
        public string tc_YearOfAssessment { get; set; }
        public string tc_PrincipalBusinessActivity { get; set; }
        public string tc_HongKongStandardIndustrialClassificationCode { get; set; }
        public string tc_PreferredLanguageForFutureCorrespondence { get; set; }
        public string tc_AccountingDateDifferentFromThatOfLastYear { get; set; }
        public string tc_ReasonsForTheChangeOfAccountingDate { get; set; }
        /// <summary>
        /// The start and end dates are plain strings with no format enforced here, so any
        /// comparison or range check needs parsing first.
        /// </summary>
        public string tc_AccountingPeriodStartDate { get; set; }
        public string tc_AccountingPeriodEndDate { get; set; }
        public string tc_CurrencyUsed { get; set; }
        /// <summary>
        /// The conversion rate is text too, so using it in arithmetic means parsing it with a known
        /// culture and number style.
        /// </summary>
        public string tc_ConversionRate { get; set; }
        /// <summary>
        /// Amounts such as gross income are kept as strings, so thousands separators or blanks pass
        /// through unchanged.
        /// </summary>
        public string tc_GrossIncome { get; set; }
        public string tc_NonResidentRoyaltyPaymentS15 { get; set; }
        public string tc_IntellectualPropertyPayments { get; set; }
        public string tc_DeemedAssessableProfitsUnderSection20AE20AF20AXAndOr20AYOrSection22AndOr23OfSchedule16E { get; set; }
        public string tc_IncludeAnyInterestProfitsLossArisingFromShortMediumTermDebtInstruments { get; set; }
        public string tc_TaxReliefDTA { get; set; }
        public string tc_ForeignTaxCreditClaimed { get; set; }
        public string tc_IncomeProfitsTaxExemptedDoubleTaxationAgreement { get; set; }
        /// <summary>
        /// The advance ruling answer and its details are separate fields with no link between them,
        /// so nothing here requires details when the answer is set.
        /// </summary>
        public string tc_AdvanceRuling { get; set; }
        public string tc_AdvanceRulingDetails { get; set; }
        public string tc_DebtTreatmentABSOriginatorBondIssuer { get; set; }
        public string tc_DeductionRegulatoryCapitalSecurityDistribution { get; set; }
        public string tc_PermanentEstablishmentHongKongNonHongKongResidentPerson { get; set; }
        public string tc_TransactionsWithOtherPartsNonHongKongResidentPerson { get; set; }
        public string tc_AuditRequirement { get; set; }
        public string tc_HongKongPracticeUnit { get; set; }
        public string tc_PractisingCertificateNumber { get; set; }
        public string tc_PrivateCompany { get; set; }
        public string tc_ShareholderChange { get; set; }
        public string tc_Amalgamation { get; set; }
        public string tc_AccountsPreparedAtConsolidatedLevel { get; set; }
        public string tc_InsuranceCorporationCommencingToImplementRiskBasedCapitalRegimeToDetermineCapitalRequirements { get; set; }
        public string tc_IncomeAmountOfOneOffAdjustmentArisingFromImplementationOfRBCRegime { get; set; }
        public string tc_LossAmountOfOneOffAdjustmentArisingFromImplementationOfRBCRegime { get; set; }
        public string tc_ElectToTreatOneOffAdjustmentAsYourIncomeOrLossBy5EqualAmounts { get; set; }
        public string tc_FamilyOwnedSpecialPurposeEntityInWhichAnEligibleFamilyOwnedInvestmentHoldingVehicleHasBeneficialInterest { get; set; }
        public string tc_ProfitsEarnedByAFamilyOwnedSpecialPurposeEntityFromTransactionsSpecified { get; set; }
        public string tc_EligibleSingleFamilyOfficeOfAFamily { get; set; }
    }
}
