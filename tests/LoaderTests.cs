using CalAppPlatform;
using Xunit;

namespace CalWinCOM.Tests
{
    public class LoaderTests
    {
        [Fact]
        public void BootstrapperHandsOnOneLoaderAsAllFourServicesAndItsFactoryMakesAMeter()
        {
            using (var host = new Host())
            {
                var services = host.Bootstrapper;
                Assert.IsType<CalLoaderCOM>(services.Loader);
                Assert.Same(services.Loader, services.LogWriter);
                Assert.Same(services.Loader, services.QuerySerialPorts);
                Assert.Same(services.Loader, services.Licensing);
                Assert.Equal("5.1", services.Loader.Version);
                using (ICalMeter meter = host.Factory.GetMeter(7, new MeterDeviceInfo { MeterTypeID = 3, Dll = "meter.dll" }))
                    Assert.True(meter.IsConnected);
            }
        }
    }
}
