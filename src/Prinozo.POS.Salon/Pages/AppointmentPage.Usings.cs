using Prinozo.POS.Salon.Models;
using Prinozo.POS.Salon.ViewModels;
using Prinozo.POS.Salon.Data.Repositories;
using Prinozo.POS.Salon.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Caching.Memory;

namespace Prinozo.POS.Salon.Pages;

public partial class AppointmentPage : ContentPage
{

}
