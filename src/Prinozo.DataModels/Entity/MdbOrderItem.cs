/*
 * Describes one order line as stored in MongoDB and sent as JSON, using the same camelCase names
 * for both. Money amounts are stored as Decimal128, and subtotal and total are worked out from
 * them on each read rather than set.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Prinozo.DataModels.Entity;

public class MdbOrderItem
{
    /// <summary>
    /// Held as a string in C# but stored as an ObjectId, so it must be a valid 24-hex-digit
    /// ObjectId string.
    /// </summary>
    [BsonId]
    [BsonRepresentation(BsonType.ObjectId)]
    public string Id { get; set; }

    [BsonElement("orderId")]
    [JsonPropertyName("orderId")]
    public string OrderId { get; set; } = null!;

    [BsonElement("itemId")]
    [JsonPropertyName("itemId")]
    public int ItemId { get; set; }

    [BsonElement("itemName")]
    [JsonPropertyName("itemName")]
    public string ItemName { get; set; } = null!;

    [BsonElement("itemPrice")]
    [JsonPropertyName("itemPrice")]
    [BsonRepresentation(BsonType.Decimal128)]
    public decimal ItemPrice { get; set; }

    [BsonElement("itemQuantity")]
    [JsonPropertyName("itemQuantity")]
    public int ItemQuantity { get; set; }

    [BsonElement("itemTax")]
    [JsonPropertyName("itemTax")]
    [BsonRepresentation(BsonType.Decimal128)]
    public decimal ItemTax { get; set; }

    [BsonElement("itemTips")]
    [JsonPropertyName("itemTips")]
    [BsonRepresentation(BsonType.Decimal128)]
    public decimal ItemTips { get; set; }

    /// <summary>
    /// A price of 2.50 with quantity 3 gives 7.50.
    /// </summary>
    [BsonElement("itemSubtotal")]
    [JsonPropertyName("itemSubtotal")]
    [BsonRepresentation(BsonType.Decimal128)]
    public decimal ItemSubtotal => ItemPrice * ItemQuantity;

    /// <summary>
    /// Tax and tips are flat amounts added on top: 7.50 + 0.60 + 1.00 = 9.10.
    /// </summary>
    [BsonElement("itemTotal")]
    [JsonPropertyName("itemTotal")]
    [BsonRepresentation(BsonType.Decimal128)]
    public decimal ItemTotal => ItemSubtotal + ItemTax + ItemTips;

    [BsonElement("notes")]
    [JsonPropertyName("notes")]
    public string Notes { get; set; } = null!;

    /// <summary>
    /// Starts empty rather than null, so callers can add without a null check.
    /// </summary>
    [BsonElement("modifiers")]
    [JsonPropertyName("modifiers")]
    public List<string> Modifiers { get; set; } = new(); // List of modifiers
}
