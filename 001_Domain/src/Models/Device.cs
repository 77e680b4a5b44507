/*
 * Holds one device's connection settings and identity details, with equality and hashing based
 * only on Id. Both constructors assign a freshly generated Id, which an object initializer can
 * still replace through the init accessor.
 */
namespace Domain.Models
{
    public class Device
    {
        public Device()
        {
            Id = Guid.NewGuid();
        }

        public Device(ConnectionMode connectionMode, string ipAddress, string alias)
            : this()
        {
            ConnectionMode = connectionMode;
            IpAddress = ipAddress;
            Alias = alias;
        }

        public Guid Id { get; init; }
        public string ModelName { get; set; }
        public string Alias { get; set; }
        public ConnectionMode ConnectionMode { get; set; }
        public string IpAddress { get; set; }
        public bool IsConnected { get; set; }
        public DateTime? LastConnectionDate { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy that keeps the same Id, so the copy is Equal to the
        /// original and has the same hash code.
        /// </summary>
        public Device Copy()
        {
            return this.MemberwiseClone() as Device;
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a plain Device
        /// even when the Ids match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null ||
                this.GetType() != obj.GetType())
            {
                return false;
            }

            var device = (Device)obj;

            return Id.Equals(device.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return $"{ModelName ?? "<unknown model>"} (alias: {Alias})";
        }

        public Device Clone()
        {
            return MemberwiseClone() as Device;
        }
    }
}
