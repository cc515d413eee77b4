namespace Prinozo.DataModels.Dto
{
    /// <summary>
    /// A booked appointment, as the api/Appointment routes send it (times in UTC).
    /// </summary>
    public class AppointmentDto
    {
        public int Id { get; set; }
        public string? CustomerName { get; set; }
        public string? CustomerPhone { get; set; }
        public int? TechId { get; set; }
        public string? TechName { get; set; }
        public string Status { get; set; } = string.Empty;
        public DateTime Time { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan Duration { get; set; }
        public List<AppointmentServiceDto>? Services { get; set; }
        public string ServiceNames => string.Join(", ", Services?.Select(s => s.Product?.Name) ?? Array.Empty<string>());

        /// <summary>
        /// One booked service: what is done and who does it.
        /// </summary>
        public class AppointmentServiceDto
        {
            public ServiceProductDto? Product { get; set; }
            public ServiceStaffDto? Staff { get; set; }
        }

        public class ServiceProductDto
        {
            public string Name { get; set; } = string.Empty;
        }

        public class ServiceStaffDto
        {
            public string FullName { get; set; } = string.Empty;
        }
    }
}
