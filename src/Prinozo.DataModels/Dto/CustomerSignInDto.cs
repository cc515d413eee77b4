/*
 * Holds one customer sign-in record, with contact fields checked by data annotations and raw JSON
 * text for related data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Prinozo.DataModels.Dto
{
    public class CustomerSignInDto
    {
        public int Id { get; set; }
        public bool IsAppointment { get; set; }
        public int? AppointmentId { get; set; }
        public int? CustomerId { get; set; }

        /// <summary>
        /// Phone is the only field marked required, and it must also pass the phone format check
        /// and stay within 20 characters.
        /// </summary>
        [Required(ErrorMessage = "Phone number is required")]
        [Phone(ErrorMessage = "Invalid phone number format")]
        [StringLength(20)]
        public string Phone { get; set; }

        [StringLength(100)]
        public string? FirstName { get; set; }

        /// <summary>
        /// FullName joins this with FirstName using one space, so it gives a lone space rather than
        /// null when both are unset.
        /// </summary>
        [StringLength(100)]
        public string? LastName { get; set; }

        // Combined full name
        public string? FullName => $"{FirstName} {LastName}";

        [StringLength(255)]
        public string? EmailAddress { get; set; }

        public string? BirthDay { get; set; }

        public bool ReceiveCoupon { get; set; }

        /// <summary>
        /// Defaults to the UTC time when the object is created.
        /// </summary>
        public DateTime Time { get; set; } = DateTime.UtcNow;

        public string Status { get; set; } = "Pending";

        [StringLength(500)]
        public string Request { get; set; } = string.Empty;

        public string? TechListJson { get; set; }
        public string? LastOrderDataJson { get; set; }
        public string? CustomerDataJson { get; set; }

        [StringLength(500)]
        public string? Notes { get; set; }

        public int? BirthMonth { get; set; }
        public int? BirthDay_Day { get; set; }

        public bool IsNewCustomer { get; set; }
    }
}
