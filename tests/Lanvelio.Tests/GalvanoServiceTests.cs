using Lanvelio.Services.Galvano;
using Lanvelio.Tests.Support;
using Lanvelio.ViewModels.Base;
using Xunit;

namespace Lanvelio.Tests
{
    public class GalvanoServiceTests : AppTest
    {
        readonly GalvanoService galvano = ViewModelLocator.Resolve<GalvanoService>();

        [Fact]
        public async Task MessagesAreReadFromTheServer()
        {
            SignIn();

            var messages = await galvano.GetMessages();
            var message = await galvano.GetMessage(2);
            var missing = await galvano.GetMessage(99);

            Assert.Equal(new[] { 1, 2, 3 }, messages.Select(m => m.ID));
            Assert.Equal("Consegna eparina", message.Subject);
            Assert.Equal("Farmacia", message.From);
            Assert.Equal(0, missing.ID);
            Assert.Null(missing.Subject);
        }

        [Fact]
        public async Task RefusedCallsGiveEmptyOrNullAndKeepTheCache()
        {
            SignIn();
            App.Password = "sbagliata";

            Assert.Empty(await galvano.GetMessages());
            Assert.False(await galvano.Authenticate());
            Assert.Null(await galvano.Applications());
            Assert.Null(await galvano.GetPatients());
            Assert.Equal(new[] { "ADI" }, await galvano.GetApplications());
        }

        [Fact]
        public async Task OfflineWithNothingCachedRefusesOrFails()
        {
            StartApp();
            Network("None");
            App.Username = User;
            App.Password = Password;

            Assert.False(await galvano.Authenticate());
            await Assert.ThrowsAsync<KeyNotFoundException>(() => galvano.Applications());
            await Assert.ThrowsAsync<KeyNotFoundException>(() => galvano.GetPatients());
            Assert.Null(await galvano.GetApplications());
        }
    }
}
