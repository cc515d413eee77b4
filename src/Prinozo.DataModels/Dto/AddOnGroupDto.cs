/*
 * Declares the add-on group transfer type, which holds no properties.
 */
namespace Prinozo.DataModels.Dto
{
    public class AddOnGroupDto
    {

    }
}
