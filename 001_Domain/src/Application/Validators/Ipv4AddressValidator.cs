/*
 * Checks whether a string is a dotted IPv4 address of four decimal parts from 0 to 255, each
 * padded to at most three digits. It uses one regex built once for the class.
 */
using System.Text.RegularExpressions;

namespace Domain.Application.Validators;

public class Ipv4AddressValidator : IIpAddressValiditor
{
    private static readonly Regex IpAddressRegex = new(BuildIpAddressPattern());

    public bool IsValid(string ipAddress)
    {
        if (IpAddressRegex.IsMatch(ipAddress))
        {
            return true;
        }

        return false;
    }

    private static string BuildIpAddressPattern()
    {
        // Pattern to match "0" to "255", but allow leading zeros like 00, 000 or with one zero like 01, 02, ... 099
        var numPattern = "(0?[0-9]{1,2}" +
                             "|0{0,2}25[0-5]" +
                             "|0{0,2}2[0-4][0-9]" +
                             "|0{0,2}1[0-9]{2})";
        return $@"^{numPattern}\.{numPattern}\.{numPattern}\.{numPattern}$";
    }
}
