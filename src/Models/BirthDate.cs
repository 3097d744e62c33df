/*
 * Holds a date of birth with its time of day dropped. It parses and prints in the invariant
 * culture, so text reads back the same on any machine. Two BirthDates are equal when their dates
 * match.
 */
using System;
using System.Globalization;
 
namespace AddressBook.Models
{
    public class BirthDate
    {
        private readonly DateTime date;
 
        public BirthDate(DateTime date)
        {
            this.date = date.Date;
        }
 
        public static BirthDate Parse(string s)
        {
            return new BirthDate(DateTime.Parse(s, CultureInfo.InvariantCulture));
        }
 
        public string ToString(string format)
        {
            return date.ToString(format, CultureInfo.InvariantCulture);
        }
 
        public override string ToString()
        {
            return ToString("yyyy-MM-dd");
        }
 
        public override bool Equals(object obj)
        {
            return obj is BirthDate && ((BirthDate)obj).date == date;
        }
 
        public override int GetHashCode()
        {
            return date.GetHashCode();
        }
    }
}
