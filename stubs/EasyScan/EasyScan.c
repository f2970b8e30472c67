/*
 * Stand-in for the voucher issuer's native reader EasyScan.dll, which cannot be had here.
 * Only GetOcrInfo, the one entry point the program calls, is offered. It decodes the digits of an
 * optical line: TT type, VVVVV face value in cents, CCC currency, YYYYMMDD expiry, SSSS serial,
 * KK check digits (the first 22 digits modulo 97).
 */
#include <ctype.h>

#define OCR_DIGITS 24

static int is_leap(int y)
{
    return (y % 4 == 0 && y % 100 != 0) || y % 400 == 0;
}

static int is_calendar_date(int y, int m, int d)
{
    static const int days[] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    if (y < 1 || m < 1 || m > 12 || d < 1)
        return 0;
    return d <= days[m - 1] + (m == 2 && is_leap(y));
}

static int number(const char *digits, int count)
{
    int value = 0;
    for (int i = 0; i < count; i++)
        value = value * 10 + (digits[i] - '0');
    return value;
}

int GetOcrInfo(const char *ocr, const char *date, double *faceValue, int *currency,
               int *validForBeneficiary, int *validForAffiliate, int *voucherType)
{
    char digits[OCR_DIGITS];
    int count = 0;

    for (const char *c = ocr; c && *c; c++)
    {
        if (isdigit((unsigned char)*c))
        {
            if (count == OCR_DIGITS)
                return -1;
            digits[count++] = *c;
        }
    }
    if (count != OCR_DIGITS)
        return -1;

    int rest = 0;
    for (int i = 0; i < 22; i++)
        rest = (rest * 10 + (digits[i] - '0')) % 97;
    if (rest != number(digits + 22, 2))
        return -2;

    int year = number(digits + 10, 4), month = number(digits + 14, 2), day = number(digits + 16, 2);
    if (!is_calendar_date(year, month, day))
        return -3;

    int given[8], i;
    for (i = 0; i < 8 && date && isdigit((unsigned char)date[i]); i++)
        given[i] = date[i] - '0';
    if (i != 8 || date[8] != '\0')
        return -3;
    int gy = given[0] * 1000 + given[1] * 100 + given[2] * 10 + given[3];
    int gm = given[4] * 10 + given[5], gd = given[6] * 10 + given[7];
    if (!is_calendar_date(gy, gm, gd))
        return -3;

    int type = number(digits, 2), cents = number(digits + 2, 5);
    if (type == 0 || cents == 0)
        return -4;

    long givenKey = gy * 10000L + gm * 100 + gd;
    long expiryKey = year * 10000L + month * 100 + day;
    int affiliateMonth = month + 2, affiliateYear = year;
    if (affiliateMonth > 12)
    {
        affiliateMonth -= 12;
        affiliateYear++;
    }
    long affiliateKey = affiliateYear * 10000L + affiliateMonth * 100 + day;

    *faceValue = cents / 100.0;
    *currency = number(digits + 7, 3);
    *voucherType = type;
    *validForBeneficiary = givenKey <= expiryKey;
    *validForAffiliate = givenKey <= affiliateKey;
    return 0;
}
