using Prinozo.POS.Salon.Models;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for managing Android Presentation displays
/// </summary>
public interface IPresentationService
{
    /// <summary>
    /// Shows the customer-facing display content described by cfdData on the Android presentation
    /// display.
    /// </summary>
    void ShowPresentation(CFDData cfdData);
}
