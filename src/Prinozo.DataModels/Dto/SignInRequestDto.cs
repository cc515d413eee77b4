/*
 * Declares the sign-in request transfer type, which holds no properties.
 */
namespace Prinozo.DataModels.Dto
{
    public class SignInRequestDto
    {

    }
}
