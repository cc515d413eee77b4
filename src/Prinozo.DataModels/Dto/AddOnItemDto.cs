/*
 * Declares the add-on item transfer type, which holds no properties.
 */
namespace Prinozo.DataModels.Dto
{
    public class AddOnItemDto
    {

    }
}
