/*
 * Lists the licence states the program can run under and the ways page numbers are written.
 */
namespace ElvoZa.Model
{
    public enum LicenseType
    {
        /// <summary>
        /// Value 0, the default of an unset field.
        /// </summary>
        Undefined,
        Freeware,
        CommercialTrial,
        CommercialTrialExpired,
        PaidCommercial
    }

    /// <summary>How page numbers are written.</summary>
    public enum NumberingType
    {
        Numbers,
        RomanNumbersSmall,
        RomanNumbersLarge
    }
}
