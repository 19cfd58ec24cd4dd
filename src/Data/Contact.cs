/*
 * Holds one contact's recipient details, validated through DataAnnotations attributes, together
 * with the occasion, message, signature and sender IDs it refers to. It also carries unvalidated
 * text for the occasion, message, signature and SMTP settings. Validation only happens when a
 * caller runs a DataAnnotations validator on an instance.
 */
using System.ComponentModel.DataAnnotations;


namespace Photino.Data
{
    public class Contact
    {
        /// <summary>
        /// Required on an int never fails, because the value always exists, so an ID of 0 passes
        /// validation.
        /// </summary>
        [Required]
        public int ContactID { get; set; }

        [Required]
        [StringLength(75, ErrorMessage = "'Contact' has a maximum length of 75 characters.")]
        public string ContactName { get; set; }

        [Required]
        [EmailAddress(ErrorMessage = "Invalid Email Address format.")]
        [StringLength(255, ErrorMessage = "'Email' has a maximum length of 255 characters.")]
        public string ContactEmailAddress { get; set; }

        [Required]
        [StringLength(75, ErrorMessage = "'Salutation' has a maximum length of 75 characters.")]
        public string Salutation { get; set; }

        [Required]
        public int OccasionID { get; set; }

        [Required]
        public int MessageID { get; set; }

        [Required]
        public int SignatureID { get; set; }

        [Required]
        public int SenderID { get; set; }

        /// <summary>
        /// With no Required attribute or initializer, this starts null and may stay null.
        /// </summary>
        public string ExtraMessage { get; set; }

        [Required]
        public bool IsSelected { get; set; }

        /// <summary>
        /// This and the following strings start empty rather than null and carry no validation
        /// attributes.
        /// </summary>
        public string OccasionName { get; set; } = string.Empty;

        public string MessageDescription { get; set; } = string.Empty;

        public string MessageText { get; set; } = string.Empty;

        public string FromSignature { get; set; } = string.Empty;

        public string SmtpEmailAddress { get; set; } = string.Empty;

        public string SmtpFriendlyName { get; set; } = string.Empty;

        public string SmtpHost { get; set; } = string.Empty;

        public int SmtpPort { get; set; }

        public string SmtpPassword { get; set; } = string.Empty;
    }
}
