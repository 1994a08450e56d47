/*
 * Tests GalvanoService against the test server. Messages are read from the server. Calls refused
 * for a wrong password give an empty list, false or null, while the applications cached at sign-in
 * stay. Cares saved offline wait in the cache until a send the server accepts. Offline with
 * nothing cached, some calls refuse and others throw.
 */
using Lanvelio.Models.Care;
using Lanvelio.Services.Galvano;
using Lanvelio.Tests.Support;
using Lanvelio.ViewModels.Base;
using Refit;
using Xunit;

namespace Lanvelio.Tests
{
    public class GalvanoServiceTests : AppTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the service is resolved anew before each
        /// test starts its app.
        /// </summary>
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
            // An unknown id gives an empty message (ID 0, Subject null), not null or an exception.
            Assert.Equal(0, missing.ID);
            Assert.Null(missing.Subject);
        }

        [Fact]
        public async Task RefusedCallsGiveEmptyOrNullAndKeepTheCache()
        {
            SignIn();
            // The wrong password is set after sign-in, so the cache filled at sign-in stays in
            // place.
            App.Password = "sbagliata";

            Assert.Empty(await galvano.GetMessages());
            Assert.False(await galvano.Authenticate());
            Assert.Null(await galvano.Applications());
            Assert.Null(await galvano.GetPatients());
            // Applications() gives null, but GetApplications still gives the ADI list from the
            // cache.
            Assert.Equal(new[] { "ADI" }, await galvano.GetApplications());
        }

        [Fact]
        public async Task CaresSavedOfflineKeepTheirOwnEntriesAndLeaveOnlyWhenTheServerTakesThem()
        {
            SignIn();
            Network("None");
            var start = new DateTime(2026, 12, 15, 9, 0, 0);
            await galvano.SaveCare(new CareItem(1) { AddressID = 23, StartDate = start, ToSend = true });
            // The two cares have different entries (1 and 12) and addresses, and both are kept.
            await galvano.SaveCare(new CareItem(12) { AddressID = 3, StartDate = start, ToSend = true });
            Assert.Equal(2, (await galvano.GetCares()).Count);

            Network(null);
            App.Password = "sbagliata";
            // A refused send throws Refit's ApiException and leaves both cares cached.
            await Assert.ThrowsAsync<ApiException>(() => galvano.SaveCares());
            Assert.Equal(2, (await galvano.GetCares()).Count);

            App.Password = Password;
            await galvano.SaveCares();
            Assert.Empty(await galvano.GetCares());
        }

        [Fact]
        public async Task OfflineWithNothingCachedRefusesOrFails()
        {
            StartApp();
            Network("None");
            App.Username = User;
            App.Password = Password;

            Assert.False(await galvano.Authenticate());
            // With nothing cached, these calls throw KeyNotFoundException, where a refusal online
            // gave null.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => galvano.Applications());
            await Assert.ThrowsAsync<KeyNotFoundException>(() => galvano.GetPatients());
            Assert.Null(await galvano.GetApplications());
        }
    }
}
