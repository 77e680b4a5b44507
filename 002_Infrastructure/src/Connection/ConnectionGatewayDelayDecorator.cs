/*
 * Wraps another connection gateway and sleeps before delegating. Connect waits the full delay and
 * Disconnect waits half of it. The disconnect event is passed straight through to the wrapped
 * instance.
 */
using System;
using System.Threading;

using Domain.Application.Services.Connection;

namespace Infrastructure.Connection
{
    public class ConnectionGatewayDelayDecorator : IConnectionGateway
    {
        private readonly IConnectionGateway decorated;
        private readonly int delayInMilliseconds;

        /// <summary>
        /// The delay is in milliseconds and defaults to 1000. A null inner gateway is rejected
        /// here, not at first use.
        /// </summary>
        public ConnectionGatewayDelayDecorator(IConnectionGateway decorated, int delayInMilliseconds = 1000)
        {
            this.decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            this.delayInMilliseconds = delayInMilliseconds;
        }

        public void Connect(Domain.Models.Device device)
        {
            Thread.Sleep(delayInMilliseconds);
            decorated.Connect(device);
        }

        public void Disconnect(Domain.Models.Device device)
        {
            // Uses integer division: the default of 1000 gives 500 ms, and a delay of 999 gives
            // 499 ms.
            Thread.Sleep(delayInMilliseconds / 2);
            decorated.Disconnect(device);
        }

        /// <summary>
        /// Handlers are attached directly to the wrapped gateway. The sender they receive is
        /// whatever that instance passes, not this decorator.
        /// </summary>
        public event EventHandler<DeviceDisconnectedEventArgs>? DeviceDisconnected
        {
            add => decorated.DeviceDisconnected += value;
            remove => decorated.DeviceDisconnected -= value;
        }
    }
}
