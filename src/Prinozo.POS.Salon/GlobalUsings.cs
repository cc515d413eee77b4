// The usings the source files assume without stating them (PaymentViewModel.cs has none at all).
global using System.Collections.ObjectModel;
global using CommunityToolkit.Mvvm.ComponentModel;
global using CommunityToolkit.Mvvm.Input;
global using Prinozo.DataModels.Dto;
global using Prinozo.POS.Salon.Models;
global using Prinozo.POS.Salon.Services;
global using CommunityToolkit.Maui.Views;
