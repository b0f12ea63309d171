using System;
using DalleMex.Common;

namespace DalleMex.Libraries.Backend
{
    /// <summary>
    /// Keeps the device id in the session; Init makes one when the session has none.
    /// </summary>
    public class DeviceIdStorage : IDeviceIdStorage
    {
        private readonly ISession _session;

        public DeviceIdStorage(ISession session)
        {
            _session = session;
        }

        public void Init()
        {
            if (string.IsNullOrEmpty(_session.deviceId))
            {
                SaveDeviceId(Guid.NewGuid().ToString("N"));
            }
        }

        public string GetDeviceId()
        {
            return _session.deviceId;
        }

        public void SaveDeviceId(string deviceId)
        {
            _session.deviceId = deviceId;
            _session.Save();
        }
    }
}
