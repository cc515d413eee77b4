/*
 * Declares the promo code transfer type, which holds no properties.
 */
namespace Prinozo.DataModels.Dto
{
    public class PromoCodeDto
    {

    }
}
