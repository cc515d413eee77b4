// A check-in record validated by its own rules, and an order item's totals after a BSON round trip.
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Prinozo.DataModels.Dto;
using Prinozo.DataModels.Entity;

foreach (var signIn in new[]
{
    new CustomerSignInDto { FirstName = "Ann", LastName = "Lee", Phone = "(555) 123-4567" },
    new CustomerSignInDto { FirstName = "Bob", Phone = "call me" },
})
{
    var errors = new List<ValidationResult>();
    // validateAllProperties: true makes the validator check every property attribute. Without it,
    // only the Required rules run, so Bob's unreadable phone would pass.
    var valid = Validator.TryValidateObject(signIn, new ValidationContext(signIn), errors, validateAllProperties: true);
    // When validation fails, the line lists every message, joined with "; ".
    Console.WriteLine($"{signIn.FullName}: {(valid ? "valid" : string.Join("; ", errors.Select(e => e.ErrorMessage)))}");
}

var item = new MdbOrderItem { Id = ObjectId.GenerateNewId().ToString(), ItemName = "Manicure", ItemPrice = 4.50m, ItemQuantity = 3, ItemTax = 1.08m, ItemTips = 2.00m };
// The item is written to BSON and read back, so the totals printed come from the rebuilt copy.
var stored = BsonSerializer.Deserialize<MdbOrderItem>(item.ToBson());
Console.WriteLine($"Order item: subtotal {stored.ItemSubtotal}, total {stored.ItemTotal}");
// The original item is printed as the BSON document a store would hold.
Console.WriteLine(item.ToBsonDocument());
