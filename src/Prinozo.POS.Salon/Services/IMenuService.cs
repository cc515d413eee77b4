using Prinozo.DataModels.Dto;

namespace Prinozo.POS.Salon.Services;

/// <summary>
/// Interface for menu management operations
/// </summary>
public interface IMenuService
{
    /// <summary>
    /// Gets all categories with caching
    /// </summary>
    /// <returns>List of all categories</returns>
    Task<List<CategoryDto>> GetCategoriesAsync();

    /// <summary>
    /// Gets all categories including their products with caching
    /// </summary>
    /// <returns>List of categories with products</returns>
    Task<List<CategoryDto>> GetCategoriesIncludeProductsAsync();

    /// <summary>
    /// Gets a specific category by ID
    /// </summary>
    /// <param name="id">Category ID</param>
    /// <returns>Category details</returns>
    Task<CategoryDto> GetCategoryByIdAsync(int id);

    /// <summary>
    /// Gets products by category with pagination support
    /// </summary>
    /// <param name="categoryId">Category ID</param>
    /// <returns>List of products in the category</returns>
    Task<List<ProductDto>> GetProductsByCategoryAsync(int categoryId);

    /// <summary>
    /// Gets active products only with caching
    /// </summary>
    /// <returns>List of active products</returns>
    Task<List<ProductDto>> GetActiveProductsAsync();

    /// <summary>
    /// Gets add-on groups by category with caching
    /// </summary>
    /// <param name="categoryId">Category ID</param>
    /// <returns>List of add-on groups</returns>
    Task<List<AddOnGroupDto>> GetCategoryAddOnGroupsAsync(int categoryId);

    /// <summary>
    /// Gets add-on items by group with caching
    /// </summary>
    /// <param name="groupId">Add-on group ID</param>
    /// <returns>List of add-on items</returns>
    Task<List<AddOnItemDto>> GetAddOnItemsByGroupAsync(int groupId);

    /// <summary>
    /// Manually refresh menu data cache
    /// </summary>
    Task<bool> RefreshMenuDataAsync();
}
