/*
 * Creates the support chat page and hands an optional chat context to its bound view model.
 */
using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.Services;

namespace Prinozo.POS.Salon.Pages;

public partial class SupportChatPage : ContentPage
{
    public SupportChatPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chaining to this() runs InitializeComponent first, so any BindingContext it assigns exists
    /// before the type check below.
    /// </summary>
    public SupportChatPage(SupportChatContext context) : this()
    {
        // If BindingContext is not a SupportChatViewModel, the context is dropped and the page
        // opens without it.
        if (BindingContext is ViewModels.SupportChatViewModel vm)
        {
            vm.Context = context;
        }
    }
}
