namespace Domain.Models;

/// <summary>
/// A client of the inspection, printed in reports. Identity is the Id alone, so editing any field
/// keeps the client equal to its stored copy.
/// </summary>
public class Client
{
    private Client(Guid id, string contact, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax, string comment)
    {
        Id = id;
        Contact = contact;
        CompanyName = companyName;
        Address = address;
        City = city;
        Country = country;
        PostalCode = postalCode;
        PhoneNumber = phoneNumber;
        Email = email;
        Fax = fax;
        Comment = comment;
    }

    public Guid Id { get; }
    public string Contact { get; set; }
    public string CompanyName { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public string PostalCode { get; set; }
    public string PhoneNumber { get; set; }
    public string Email { get; set; }
    public string Fax { get; set; }
    public string Comment { get; set; }

    /// <summary>
    /// A new client gets a fresh Id.
    /// </summary>
    public static Client CreateNew(string contact, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax, string comment)
        => CreateNew(Guid.NewGuid(), contact, companyName, address, city, country, postalCode,
            phoneNumber, email, fax, comment);

    /// <summary>
    /// Rebuilds a stored client with its stored Id.
    /// </summary>
    public static Client CreateNew(Guid id, string contact, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax, string comment)
        => new(id, contact, companyName, address, city, country, postalCode, phoneNumber, email, fax, comment);

    /// <summary>
    /// A blank client, used when a report is generated without one being selected.
    /// </summary>
    public static Client CreateDefault()
        => CreateNew(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
            string.Empty, string.Empty, string.Empty, string.Empty);

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        return Id.Equals(((Client)obj).Id);
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public override string ToString()
    {
        return $"{Contact} ({CompanyName})";
    }
}
