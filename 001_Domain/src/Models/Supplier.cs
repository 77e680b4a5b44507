namespace Domain.Models;

/// <summary>
/// The supplier of the inspected equipment, printed in reports.
/// Identity is the Id alone, so editing any field keeps the supplier equal to its stored copy.
/// </summary>
public class Supplier
{
    private Supplier(Guid id, string name, string companyName, string address, string city,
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
    /// A new supplier gets a fresh Id.
    /// </summary>
    public static Supplier CreateNew(string name, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax)
        => CreateNew(Guid.NewGuid(), name, companyName, address, city, country, postalCode,
            phoneNumber, email, fax);

    /// <summary>
    /// Rebuilds a stored supplier with its stored Id.
    /// </summary>
    public static Supplier CreateNew(Guid id, string name, string companyName, string address, string city,
        string country, string postalCode, string phoneNumber, string email, string fax)
        => new(id, name, companyName, address, city, country, postalCode, phoneNumber, email, fax);

    /// <summary>
    /// A blank supplier, used when a report is generated without one being selected.
    /// </summary>
    public static Supplier CreateDefault()
        => CreateNew(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
            string.Empty, string.Empty, string.Empty);

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        return Id.Equals(((Supplier)obj).Id);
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
