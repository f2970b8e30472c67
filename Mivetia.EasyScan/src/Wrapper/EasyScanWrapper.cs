/*
 * Declares entry points into the native EasyScan.dll: two take an OCR string and a date string and
 * return voucher details through ref parameters alongside an int result, and one returns a version
 * string.
 */
using System.Runtime.InteropServices;

namespace Mivetia.EasyScan.Wrapper
{
    public class EasyScanWrapper
    {
        [DllImport("EasyScan.dll")]
        public static extern int GetOcrInfo(string ai_OCR, string ai_Date, ref double ao_FaceValue,
                                            ref int ao_Currency, ref int ao_IsValidForBeneficiary,
                                            ref int ao_IsValidForAffiliate, ref int ao_VoucherType);

        [DllImport("EasyScan.dll")]
        public static extern int GetFullOcrInfo(string ocr, string date, ref double faceValue, ref int currencyIso,
                                             ref long beneficiaryValidityDate, ref long affiliateValidityDate, ref int voucherType);

        [DllImport("EasyScan.dll")]
        public static extern string GetVersion();
    }
}
