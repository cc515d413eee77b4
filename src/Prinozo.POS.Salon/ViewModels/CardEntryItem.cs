/*
 * Keeps one card row's bindable number and value, starting from a random number the user can swap
 * for a typed one and back; hyphens are stripped when the number is read for storage.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prinozo.POS.Salon.Services;
using System.Security.Cryptography;

namespace Prinozo.POS.Salon.ViewModels;

public partial class CardEntryItem : ObservableObject
{
    [ObservableProperty]
    private int _cardIndex;

    [ObservableProperty]
    private string _cardNumber = string.Empty;

    [ObservableProperty]
    private string _generatedCardNumber = string.Empty;

    [ObservableProperty]
    private decimal _value;

    [ObservableProperty]
    private bool _isUsingCustomNumber;

    public CardEntryItem()
    {
        // Generated once per item, so switching back restores this same number.
        GeneratedCardNumber = GenerateCardNumber();
        CardNumber = GeneratedCardNumber;
        IsUsingCustomNumber = false;
    }

    /// <summary>
    /// For example, 1234-5678-9012-3456 becomes 1234567890123456.
    /// </summary>
    public string GetCardNumberForStorage()
    {
        // Remove any hyphens for storage
        return CardNumber?.Replace("-", "") ?? string.Empty;
    }

    public void UseCustomNumber()
    {
        // Cleared so a custom number starts from an empty field.
        CardNumber = string.Empty;
        IsUsingCustomNumber = true;
    }

    public void UseGeneratedNumber()
    {
        CardNumber = GeneratedCardNumber;
        IsUsingCustomNumber = false;
    }

    private string GenerateCardNumber()
    {
        // GetInt32's upper bound is exclusive, so each group is a four-digit value from 1000 to
        // 9998.
        return $"{RandomNumberGenerator.GetInt32(1000, 9999)}-{RandomNumberGenerator.GetInt32(1000, 9999)}-{RandomNumberGenerator.GetInt32(1000, 9999)}-{RandomNumberGenerator.GetInt32(1000, 9999)}";
    }
}
