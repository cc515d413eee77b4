namespace Prinozo.POS.Salon.Services;

/// <summary>Gift cards: look one up by its number and record a use of it.</summary>
public interface IGiftCardService
{
    Task<GiftCardDto?> GetByCodeAsync(string cardNumber);
    Task<bool> AddTransactionAsync(int giftCardId, GiftCardTransactionDto transaction);
}
