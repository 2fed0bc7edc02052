/*
 * Connects the driver framework's protocol layer to the BRARELIOPrayerTimeAPI device taken from
 * the transport. Start and Poll do not act directly: they pass StartCore and PollCore to
 * Device.DispatchOperational, and each core method does nothing unless the device reports that its
 * license allows runtime. Start turns on auto polling every 12 hours and starts the device timer.
 * Each poll restarts the timer and, when the stored coordinates pass a length check, asks the
 * transport to send a request. SetUserAttribute stores the latitude and longitude that PollCore
 * reads.
 */
using System;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Transports;
using Crestron.SimplSharp;
namespace PRAYERTIME
{
    public class PrayerTimeProtocol : ABaseDriverProtocol, IDisposable
    {
        readonly BRARELIOPrayerTimeAPI Device;

        /// <summary>Default Class Constructor
        /// This function will be called when driver is added to system.</summary>
        public PrayerTimeProtocol(PrayerTimeTransport transport, byte id) : base(transport, id)
        {
            Transport = transport;
            Device = transport.Device;
        }

        public void Start()
        {
            // With no device, Start does nothing, so auto polling is never enabled.
            Device?.DispatchOperational(StartCore);
        }

        void StartCore()
        {
            // Returning here leaves EnableAutoPolling unset, so a blocked start also means Poll is
            // never scheduled.
            if (Device == null || !Device.LicenseAllowsRuntimeInternal)
            {
                if (Device != null && Device.xdbg)
                {
                    CrestronConsole.PrintLine("PROTOCOL START BLOCKED - PririVio license required.");
                }

                return;
            }

            if (Device.xdbg)
            {
                CrestronConsole.PrintLine("PROTOCOL START INIT()");
            }

            // 43200000 ms is 12 hours, which matches the message printed in PollCore.
            PollingInterval = 43200000;
            EnableAutoPolling = true;
            Device.InitTimer();
        }

        public void Stop()
        {
            if (Device.xdbg)
            {
                CrestronConsole.PrintLine("PROTOCOL STOP INIT()");
            }

            EnableAutoPolling = false;
        }

        /// <summary>Poll Events
        /// The poll implementation will be called when it's time to get
        /// state from a device that wasn't communicated automatically.</summary>
        protected override void Poll()
        {
            try
            {
                // Only exceptions that reach this frame from DispatchOperational are caught and
                // recorded through RecordRuntimeError.
                Device?.DispatchOperational(PollCore);
            }
            catch (Exception)
            {
                Device?.RecordRuntimeError(false);
            }
        }

        void PollCore()
        {
            if (Device == null || !Device.LicenseAllowsRuntimeInternal)
            {
                return;
            }

            if (Device.xdbg)
            {
                CrestronConsole.PrintLine("POLL BEFORE INIT");
            }

            Device.InitTimer();
            if (Device.Attribute_latitude != null && Device.Attribute_longitude != null)
            {
                // Only character counts are compared: latitude must be 8, 9 or 10 characters and
                // longitude 8 to 11. For example "25.276987" (9) passes, but "25.27" (5) skips the
                // request.
                if ((Device.Attribute_latitude.Length == "5.276987".Length || Device.Attribute_latitude.Length == "25.276987".Length || Device.Attribute_latitude.Length == "-25.276987".Length)
                    && (Device.Attribute_longitude.Length == "5.296249".Length || Device.Attribute_longitude.Length == "55.296249".Length || Device.Attribute_longitude.Length == "-55.296249".Length || Device.Attribute_longitude.Length == "-155.296249".Length))
                {
                    // Cleared before the send so the device treats this data as a repeat fetch
                    // rather than the first one.
                    Device.isFirstData = false;
                    Transport.SendMethod(null, null);
                    if (Device.xdbg)
                    {
                        CrestronConsole.PrintLine("DATA GATHER FROM PROTOCOL EVERY 12 HOURS");
                    }
                }
            }
        }

        /// <summary>Connection Changed Event
        /// This protocol layer implementation will provide a connection changed event that protocol
        /// can reset anything that was dependent on a reliable connection.</summary>
        protected override void ConnectionChangedEvent(bool connection)
        {
            if (Device.xdbg)
            {
                CrestronConsole.PrintLine("Device_Name_Protocol - ConnectionChangedEvent");
            }
        }

        /// <summary>Choose Deconstruct Method
        /// This protocol implementation is based upon an observable pattern using this function
        /// as the IObserver<RxData>.Next</summary>
        protected override void ChooseDeconstructMethod(ValidatedRxData validatedData)
        {
            if (Device.xdbg)
            {
                CrestronConsole.PrintLine("Device_Name_Protocol - ChooseDeconstructMethod");
            }
        }

        public override void SetUserAttribute(string attributeId, string attributeValue)
        {
            // Empty values are ignored and the previous coordinate is kept; IDs other than
            // Latitude and Longitude are ignored too.
            if (string.IsNullOrEmpty(attributeValue))
            {
                if (Device.xdbg)
                {
                    CrestronConsole.PrintLine("Device_Name_Protocol - SetUserAttribute - User attribute value was null or empty");
                }
            }
            else if (attributeId == "Latitude")
            {
                Device.Attribute_latitude = attributeValue;
            }
            else if (attributeId == "Longitude")
            {
                Device.Attribute_longitude = attributeValue;
            }
        }
    }
}
