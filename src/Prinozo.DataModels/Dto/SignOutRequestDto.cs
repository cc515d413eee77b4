/*
 * Declares the sign-out request transfer type, which holds no properties.
 */
namespace Prinozo.DataModels.Dto
{
    public class SignOutRequestDto
    {

    }
}
