/*
 * Creates Client objects through Client.CreateNew with placeholder values for every field.
 */
using Domain.Models;

namespace Domain.Helpers;

public static class ClientHelper
{
    public static Client New(string contact = "name", string companyName = "companyName",
        string address = "address", string city = "city", string country = "country",
        string postalCode = "postalCode", string phoneNumber = "1234567890", string email = "email",
        string fax = "1234567890", string comment = "client comment")
    {
        return Client.CreateNew(contact, companyName, address, city, country, postalCode, phoneNumber,
            email, fax, comment);
    }

    /// <summary>
    /// Lazily yields clients, so each enumeration creates new instances. The index is appended to
    /// each passed field, e.g. i = 2 gives phone "012345678912", while the comment keeps its
    /// default.
    /// </summary>
    public static IEnumerable<Client> NewOnes(int count = 3)
    {
        for (int i = 0; i < count; i++)
        {
            yield return New($"name{i}", $"companyName{i}", $"address{i}", $"city{i}",
                $"country{i}", $"postalCode{i}", $"01234567891{i}", $"email{i}", $"01234567891{i}");
        }
    }
}
