namespace Domain.Models;

/// <summary>
/// The operator who performs the inspection, printed in reports.
/// Identity is the Id alone, so editing any field keeps the operator equal to its stored copy.
/// </summary>
public class Operator
{
    private Operator(Guid id, string name, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax)
    {
        Id = id;
        Name = name;
        CompanyName = companyName;
        Address = address;
        City = city;
        Country = country;
        PostalCode = postalCode;
        PhoneNumber = phoneNumber;
        Email = email;
        Fax = fax;
    }

    public Guid Id { get; }
    public string Name { get; set; }
    public string CompanyName { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public string PostalCode { get; set; }
    public string PhoneNumber { get; set; }
    public string Email { get; set; }
    public string Fax { get; set; }

    /// <summary>
    /// A new operator gets a fresh Id.
    /// </summary>
    public static Operator CreateNew(string name, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax)
        => CreateNew(Guid.NewGuid(), name, companyName, address, city, country, postalCode,
            phoneNumber, email, fax);

    /// <summary>
    /// Rebuilds a stored operator with its stored Id.
    /// </summary>
    public static Operator CreateNew(Guid id, string name, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax)
        => new(id, name, companyName, address, city, country, postalCode, phoneNumber, email, fax);

    /// <summary>
    /// A blank operator, used when a report is generated without one being selected.
    /// </summary>
    public static Operator CreateDefault()
        => CreateNew(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
            string.Empty, string.Empty, string.Empty);

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        return Id.Equals(((Operator)obj).Id);
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public override string ToString()
    {
        return Name;
    }
}
