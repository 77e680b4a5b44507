/*
 * Builds Operator objects from placeholder defaults, either one at a time or as a numbered series.
 */
using Domain.Models;

namespace Domain.Helpers;

public static class OperatorHelper
{
    public static Operator New(
        string name = "name",
        string companyName = "companyName",
        string address = "address",
        string city = "city",
        string country = "country",
        string postalCode = "postalCode",
        string phoneNumber = "1234567890",
        string email = "email",
        string fax = "1234567890")
    {
        return Operator.CreateNew(name, companyName, address, city, country, postalCode, phoneNumber, email, fax);
    }

    public static IEnumerable<Operator> NewOnces(int count = 3)
    {
        for (var i = 0; i < count; i++)
        {
            // Values are made during enumeration, so each pass builds new operators. Index 0 gives
            // phone and fax 012345678910, and index 10 gives 0123456789110. A count of zero or
            // less yields nothing.
            yield return New($"name{i}", $"companyName{i}", $"address{i}", $"city{i}", $"country{i}", $"postalCode{i}", $"01234567891{i}", $"email{i}", $"01234567891{i}");
        }
    }
}
