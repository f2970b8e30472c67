/*
 * Status codes for job lines and vouchers; each voucher problem has a negative code and Normal is
 * zero.
 */
namespace Mivetia.EasyScan
{
    public enum JobLineStatus
    {
        Invalid,
        Redundant,
        OutOfDate,
        NonManaged,
        Valid
    }

    public enum VoucherStatus
    {
        Normal = 0,
        UnknownOCRFormat = -1,
        WrongCheckDigit = -2,
        DateNotValid = -3,
        Abnormal = -4
    }
}
