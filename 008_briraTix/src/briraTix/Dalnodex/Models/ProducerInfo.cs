/*
 * Producer profile record that display code shows as a PRODUCER_INFO item. Besides contact,
 * profile and status fields, it can join its name parts into one full name.
 */
using System;
using System.Linq;

namespace briraTix.Dalnodex.Models
{
	public class ProducerInfo : IDisplayData
	{
		public string email;
		public string honorific;
		public string firstName;
		public string lastName;
		public string phoneNumber;
		public string city;
		public string state;
		public string countryCode;
		public string photoURI;
		public string background;
		public string work;
		public string externalLink;
		public bool active;
		public DateTime activationDate;
		public DateTime creationDate;
		public DateTime exclusionDate;
		public int studioId;
		public int stageId;

		/// <summary>
		/// Honorific, first and last name, skipping the empty ones.
		/// </summary>
		public string GetFullName()
		{
			// Null and empty parts are dropped before the join, so null, "Ana", "Lee" gives "Ana
			// Lee", and all three empty gives an empty string.
			return string.Join(" ", new[] { honorific, firstName, lastName }.Where(part => !string.IsNullOrEmpty(part)));
		}

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.PRODUCER_INFO;
		}
	}
}
