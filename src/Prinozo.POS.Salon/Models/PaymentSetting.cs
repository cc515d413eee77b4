/*
 * Terminal settings: name, type as text, register id, and network address with port.
 */
namespace Prinozo.POS.Salon.Models;

public class PaymentSetting
{
    public string IpAddress { get; set; }
    public int Port { get; set; }
    public string RegisterId { get; set; }
    public string TerminalName { get; set; }
    public string TerminalType { get; set; }
}
