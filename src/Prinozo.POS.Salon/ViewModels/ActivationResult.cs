/*
 * Holds a card number, decimal value, success flag and message as observable properties whose
 * generated setters raise change notifications for data binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Prinozo.POS.Salon.ViewModels;

public partial class ActivationResult : ObservableObject
{
    [ObservableProperty]
    private string _cardNumber;
    
    [ObservableProperty]
    private decimal _value;
    
    [ObservableProperty]
    private bool _isSuccess;
    
    [ObservableProperty]
    private string _resultMessage;
}
