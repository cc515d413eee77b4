/*
 * Models the reply returned by the HTTP client for every service call; some fields arrive directly
 * and others are filled in place afterwards. Three parse methods share one routine. Each takes a
 * comma-separated list of Key=Value pairs from ExtData, TransReport or EMVData and builds a
 * dictionary from it. It then uses reflection to copy each value into the public property of the
 * same name, converted to that property's string, int, decimal or bool type. SpinService calls
 * ParseExtData after sale, void, refund and tip posts, and ParseEMVData after sales only.
 */
using Prinozo.Integration.SPin.Exceptions;
using Prinozo.Integration.SPin.Models.Sale;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Prinozo.Integration.SPin.Models;

/// <summary>
/// A parse method can overwrite any public property whose name appears as a key, including fields
/// the reply already set.
/// </summary>
public class response
{
    public string RefId { get; set; }
    public int RegisterId { get; set; }
    public string TransNum { get; set; }
    public int ResultCode { get; set; }
    public string RespMSG { get; set; }
    public string Message { get; set; }
    public string AuthCode { get; set; }
    public string PNRef { get; set; }
    public string PaymentType { get; set; }
    public bool Voided { get; set; }
    public string TransType { get; set; }
    public string SN { get; set; }
    public string ExtData { get; set; }
    public string EMVData { get; set; }
    public string Sign { get; set; }
    public int CVMResult { get; set; }
    public decimal Amount { get; set; }
    public decimal Tip { get; set; }
    public decimal CashBack { get; set; }
    public decimal Fee { get; set; }
    public decimal TotalAmt { get; set; }
    public string InvNum { get; set; }
    public string EntryType { get; set; }
    public string CardType { get; set; }
    public string AcntLast4 { get; set; }
    public string Name { get; set; }
    //EMV Data
    public string BatchNum { get; set; }
    public string AID { get; set; }
    public string TVR { get; set; }
    public string TSI { get; set; }

    //TransReport Data
    public string TransReport { get; set; }
    public string App { get; set; }
    public int TrnsCnt { get; set; } // No of Transactions
    public decimal SaleAmt { get; set; }  // Total sale amount
    public decimal ReturnAmt { get; set; }  // Total Return/Refund amount
    public decimal VoidAmt { get; set; }  // Total void amount
    public decimal AuthAmt { get; set; } // Total AUTH amount
    public decimal TicketAmt { get; set; } // Total Ticket amount
    public decimal ReversalAmt { get; set; } // Total Reversal amount
    public decimal CashAdvanceAmt { get; set; } // Total Cash Advance amount

    public string UserChoice { get; set; }
    public string UserInput { get; set; }


    /// <summary>
    /// Reads ExtData and writes matching properties; calling it again reapplies the same values.
    /// </summary>
    public void ParseExtData()
    {
        // Every space is removed before splitting, including spaces inside values, so "Name=John
        // Doe" yields "JohnDoe". Each pair must split into exactly two parts: "Amount=12.50,
        // CardType=VISA,Bad" gives Amount→12.50 and CardType→VISA, while "Bad" and any value
        // containing '=' are dropped. A repeated key makes ToDictionary throw ArgumentException,
        // and a null ExtData leaves the whole chain null.
        var extDataParsed = ExtData?.Replace(" ", "")
            .Split(',')
            .Select(x => x.Split('='))
            .Where(x => x.Length == 2)
            .ToDictionary(x => x[0].Trim(), x => x[1].Trim());

        var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        // A null source becomes an empty dictionary, so the loop runs but changes nothing.
        if (extDataParsed == null)
        {
            extDataParsed = new Dictionary<string, string>();
        }
        foreach (var prop in properties)
        {
            // Keys match property names exactly and case-sensitively through the default string
            // comparer, so "amount=5" sets nothing.
            if (extDataParsed.ContainsKey(prop.Name))
            {
                // Convert value based on property type
                if (prop.PropertyType == typeof(string))
                {
                    prop.SetValue(this, extDataParsed[prop.Name]);
                }
                else if (prop.PropertyType == typeof(int))
                {
                    // A failed parse still writes the out default, as in the decimal and bool
                    // branches: "RegisterId=abc" sets RegisterId to 0 instead of keeping its
                    // earlier value.
                    int.TryParse(extDataParsed[prop.Name], out int parsedValue);
                    prop.SetValue(this, parsedValue);
                }
                else if (prop.PropertyType == typeof(decimal))
                {
                    // decimal.TryParse uses the invariant culture, so the decimal separator is a
                    // dot whatever the host settings.
                    decimal.TryParse(extDataParsed[prop.Name], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal parsedValue);
                    prop.SetValue(this, parsedValue);
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    // bool.TryParse accepts only True or False in any letter case, so "Voided=1"
                    // or "Voided=Y" writes false.
                    bool.TryParse(extDataParsed[prop.Name], out bool parsedValue);
                    prop.SetValue(this, parsedValue);
                }
            }
        }
    }


    /// <summary>
    /// Same routine as ParseExtData applied to TransReport, with the same space stripping,
    /// duplicate-key exception and zero-on-failure behavior. Keys such as TrnsCnt, SaleAmt or
    /// VoidAmt fill the batch totals declared above.
    /// </summary>
    public void ParseTransReportData()
    {
        var transReportDataParsed = TransReport?.Replace(" ", "")
            .Split(',')
            .Select(x => x.Split('='))
            .Where(x => x.Length == 2)
            .ToDictionary(x => x[0].Trim(), x => x[1].Trim());

        var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        if (transReportDataParsed == null)
        {
            transReportDataParsed = new Dictionary<string, string>();
        }
        foreach (var prop in properties)
        {
            if (transReportDataParsed.ContainsKey(prop.Name))
            {
                // Convert value based on property type
                if (prop.PropertyType == typeof(string))
                {
                    prop.SetValue(this, transReportDataParsed[prop.Name]);
                }
                else if (prop.PropertyType == typeof(int))
                {
                    int.TryParse(transReportDataParsed[prop.Name], out int parsedValue);
                    prop.SetValue(this, parsedValue);
                }
                else if (prop.PropertyType == typeof(decimal))
                {
                    decimal.TryParse(transReportDataParsed[prop.Name], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal parsedValue);
                    prop.SetValue(this, parsedValue);
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    bool.TryParse(transReportDataParsed[prop.Name], out bool parsedValue);
                    prop.SetValue(this, parsedValue);
                }
            }
        }
    }


    /// <summary>
    /// Same routine over EMVData, where keys such as AID, TVR, TSI or BatchNum land in the EMV
    /// fields; a key naming any other property, such as Amount, overwrites that property too.
    /// </summary>
    public void ParseEMVData()
    {
        var emvDataParsed = EMVData?.Replace(" ", "")
            .Split(',')
            .Select(x => x.Split('='))
            .Where(x => x.Length == 2)
            .ToDictionary(x => x[0].Trim(), x => x[1].Trim());

        var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        if (emvDataParsed == null)
        {
            emvDataParsed = new Dictionary<string, string>();
        }
        foreach (var prop in properties)
        {
            if (emvDataParsed.ContainsKey(prop.Name))
            {
                // Convert value based on property type
                if (prop.PropertyType == typeof(string))
                {
                    prop.SetValue(this, emvDataParsed[prop.Name]);
                }
                else if (prop.PropertyType == typeof(int))
                {
                    int.TryParse(emvDataParsed[prop.Name], out int parsedValue);
                    prop.SetValue(this, parsedValue);
                }
                else if (prop.PropertyType == typeof(decimal))
                {
                    decimal.TryParse(emvDataParsed[prop.Name], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal parsedValue);
                    prop.SetValue(this, parsedValue);
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    bool.TryParse(emvDataParsed[prop.Name], out bool parsedValue);
                    prop.SetValue(this, parsedValue);
                }
            }
        }
    }


}
