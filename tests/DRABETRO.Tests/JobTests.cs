using DRABETRO.Services;
using DRABETRO.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace DRABETRO.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartShowsTheFourTabs()
        {
            var app = new AppRun();
            // The tab between asterisks is the selected one, so the app opens on the feed.
            Assert.Contains("*1 Feed*  2 Sessions  3 Feedback  4 Info", app.Screen);
        }

        [Fact]
        public void FeedShowsTweetsRefreshesAndOpensATweet()
        {
            var app = new AppRun();
            // The start screen already holds downloaded tweets, so loading the feed needs no
            // command.
            Assert.Contains("DRABETRO  @drabetro | Gleich geht es los in Saal 1! | Image https://conference-backend.example/img/saal1.jpg | 23.11.2017 08:15", app.Screen);
            Assert.Contains("Anna Berger  @aberger | Danke für die vielen Fragen zur Keynote. | 23.11.2017 10:40", app.Run("refresh"));
            app.Tap("@aberger");
            // Opening a link is logged as an OPEN line with the address the app hands on.
            Assert.Contains("OPEN https://twitter.com/aberger/status/934002", app.Log);

            // A backend without data files answers with an error status; the failed load must
            // still end the refresh indicator.
            var failing = new AppRun(AppRun.StartBackend(Directory.CreateTempSubdirectory("drabetro-nodata").FullName));
            Assert.DoesNotContain("(refreshing)", failing.Screen);
        }

        [Fact]
        public void SessionsAreGroupedStoredAndShownWhenTheBackendIsDown()
        {
            var app = new AppRun();
            var sessions = app.Run("tab 2");
            // Sessions that share a start time sit under one header; each row can be tapped by its
            // bracketed number, and a tagged session shows its tag colour and name.
            Assert.Contains("-- 23. November, 10:30 --\n[2] Xamarin.Forms in der Praxis | Saal 1 | 10:30 – 11:15 | Image fill #1ABC9C | SESSION\n" +
                "[3] Offline-Daten mit Realm | Saal 2 | 10:30 – 12:00 | Image fill #34495E | WORKSHOP\n", sessions);
            // A session without a tag shows neither a colour nor a tag.
            Assert.Contains("-- 24. November, 12:00 --\n[5] Mittagspause | Foyer | 12:00 – 13:00\n", sessions);
            Assert.Empty(app.Log);

            // Children[1] relies on the tab order Feed, Sessions, Feedback, Info; the view model
            // is the binding context of that tab's current page.
            var model = (SessionOverviewModel)((NavigationPage)((TabbedPage)Application.Current.MainPage).Children[1]).CurrentPage.BindingContext;
            var ui = new ManualResetEventSlim();
            // A main-thread call that waits on ui is queued before initAsync runs and is released
            // after it; the screen must then match the one shown before.
            Device.BeginInvokeOnMainThread(ui.Wait);
            Task.Run(model.initAsync).Wait(); // shows the stored sessions, then the downloaded ones
            ui.Set();
            Assert.Equal(sessions, app.Run("show"));

            // Same HOME, but nothing listens at the backend address, so the sessions shown can
            // only come from what the first run stored.
            var offline = new AppRun(AppRun.DeadUrl(), app.Home);
            // Only the part from the first "----" on is compared.
            Assert.Equal(sessions.Substring(sessions.IndexOf("----")), offline.Run("tab 2").Substring(offline.Screen.IndexOf("----")));
            offline.Log.Clear();
            offline.Run("refresh");
            // A failed download raises this alert, and the refresh indicator still ends.
            Assert.Contains("ALERT Error: An error occurred while downloading the session data. [OK]", offline.Log);
            Assert.DoesNotContain("(refreshing)", offline.Screen);
        }

        [Fact]
        public void SessionDetailShowsTheSessionAndStoresItsRating()
        {
            var app = new AppRun();
            app.Run("tab 2");
            var detail = app.Tap("Xamarin.Forms in der Praxis");
            Assert.Contains("==== < back   Session Details ====", detail);
            Assert.Contains("----\nXamarin.Forms in der Praxis\n23. November, 10:30 - 11:15\nBoxView #1ABC9C\nSpeakers\n────\n" +
                "[1] Image profile_generic.png | Jonas Keller\n[2] Image profile_generic.png | Lea Wolf\n", detail);
            Assert.Contains("Saal 1", detail);
            Assert.DoesNotContain("Abstract", detail);

            // nth counts from zero, so this taps the fourth clear star. That is [6], after
            // speakers [1] and [2] and stars [3] to [5], and it rates the session four.
            app.Tap("star_clear.png", 3);
            app.Run("back");
            Assert.Contains("[3] Image star_fill.png  [4] Image star_fill.png  [5] Image star_fill.png  [6] Image star_fill.png  [7] Image star_clear.png",
                app.Tap("Xamarin.Forms in der Praxis"));
            // The rating is kept per session id, 2 for this session, and the reopened detail shows
            // it.
            Assert.Equal(4, DependencyService.Get<IFeedbackService>().GetFeedbackForSession(2));
            // Scrolling down to 200 puts the session title in the bar; scrolling back to 0 brings
            // back the page title.
            Assert.Contains("==== < back   Xamarin.Forms in der Praxis ====", app.Run("scroll 200"));
            Assert.Contains("==== < back   Session Details ====", app.Run("scroll 0"));
        }

        [Fact]
        public void ASpeakersSessionsOpenFromTheDetailAndFromInfo()
        {
            var app = new AppRun();
            app.Run("tab 2");
            app.Tap("Offline-Daten mit Realm");
            // A speaker tapped in a session detail opens that speaker's sessions.
            var fromDetail = app.Tap("Anna Berger");
            app.Run("tab 4");
            app.Tap("Speaker");
            // Speakers without a picture show profile_generic.png.
            Assert.Contains("[1] Image https://conference-backend.example/img/berger.png | Anna Berger\n[2] Image profile_generic.png | Jonas Keller\n" +
                "[3] Image profile_generic.png | Lea Wolf\n", app.Screen);
            var fromInfo = app.Tap("Anna Berger");
            // Both ways must open the same list, which holds only that speaker's sessions.
            foreach (var screen in new[] { fromDetail, fromInfo })
            {
                Assert.Contains("==== < back   Sessions ====", screen);
                Assert.Contains("Begrüßung und Keynote: Mobile im Handel", screen);
                Assert.Contains("Offline-Daten mit Realm", screen);
                Assert.DoesNotContain("Xamarin.Forms in der Praxis", screen);
            }

            var persistence = DependencyService.Get<IPersistenceService>();
            // Keeps only session 2 in the store, so a speaker list built afterwards no longer
            // holds Anna Berger, who does not speak in it.
            persistence.UpdateAllSessions(persistence.GetAllSessions().Sessions.Where(s => s.id == 2).ToList());
            app.Run("back");
            app.Run("back");
            // Reopening Speaker must rebuild the list from the store.
            Assert.DoesNotContain("Anna Berger", app.Tap("Speaker"));
            Assert.Contains("[1] Image profile_generic.png | Jonas Keller\n[2] Image profile_generic.png | Lea Wolf\n", app.Screen);
        }

        [Fact]
        public void FeedbackFormEarnsAVoucherShownAsQRCode()
        {
            var app = new AppRun();
            var start = app.Run("tab 3");
            // The third tab's view model; the names in its PropertyChanged events are recorded to
            // check that the voucher change is announced.
            var voucher = (VoucherViewModel)((NavigationPage)((TabbedPage)Application.Current.MainPage).Children[2]).CurrentPage.BindingContext;
            var changed = new List<string>();
            voucher.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            Assert.Contains("Image giveaway\nFülle den Feedback-Bogen aus", start);
            Assert.Contains("<Zum Feedback-Bogen>", start);

            app.Run("tab 2");
            app.Tap("Testen mobiler Apps");
            // Gives that session two stars (the second clear star), and the form then lists the
            // session.
            app.Tap("star_clear.png", 1);
            app.Run("tab 3");
            var form = app.Tap("Zum Feedback-Bogen");
            // With a rated session, Submit is enabled and the hint about the detail view is gone.
            Assert.Contains("[1] Submit\n", form);
            Assert.DoesNotContain("In der Detailansicht", form);
            Assert.Contains("Testen mobiler Apps  Image star_fill.png  Image star_fill.png  Image star_clear.png", form);
            Assert.Contains("Testen mobiler Apps", app.Tap("Testen mobiler Apps"));
            app.Run("back");
            app.Tap("star_clear.png", 3);
            // Types into the element whose number stands on the Editor line.
            app.Run($"type {app.Number("Editor:")} Sehr gut");
            Assert.Contains("Editor: Sehr gut", app.Screen);

            var done = app.Tap("Submit");
            Assert.Contains("==== Feedback ====", done);
            // The voucher the backend returns is stored in settings and shown under its QR image,
            // and the link to the form goes away.
            Assert.Contains($"Image (image from a stream)\n{Helpers.Settings.Voucher_2017}\nDanke, \nfür dein Feedback!", done);
            Assert.StartsWith("DRB-", Helpers.Settings.Voucher_2017);
            Assert.DoesNotContain("Zum Feedback-Bogen", done);
            Assert.Contains(nameof(VoucherViewModel.VoucherExists), changed);
        }

        [Fact]
        public void EmptyFeedbackFormKeepsSubmitDisabledAndARefusedFormShowsTheError()
        {
            var app = new AppRun();
            app.Run("tab 3");
            app.Tap("Zum Feedback-Bogen");
            // With nothing rated or written, Submit stays disabled, and tapping it is only logged.
            Assert.Contains("[1] Submit (disabled)", app.Screen);
            Assert.Contains("In der Detailansicht können Sterne für die einzelnen Sessions vergeben werden.", app.Screen);
            app.Run("tap 1");
            Assert.Contains("Submit is disabled", app.Log);

            DependencyService.Get<IFeedbackService>().UpdateFeedbackForSessionId(99, 3); // a session the backend does not hold
            app.Run("back");
            app.Tap("Zum Feedback-Bogen");
            // A rating for a session the backend does not hold does not enable Submit.
            Assert.Contains("[1] Submit (disabled)", app.Screen);
            Assert.Contains("In der Detailansicht können Sterne für die einzelnen Sessions vergeben werden.", app.Screen);
            // The first clear star on the form enables Submit; the upload is then answered with an
            // error, which raises the alert and stores no voucher.
            app.Tap("star_clear.png", 0);
            app.Tap("Submit");
            Assert.Contains("ALERT Error: An error occurred while uploading the feedback data. [OK]", app.Log);
            Assert.Null(Helpers.Settings.Voucher_2017);
        }

        [Fact]
        public void InfoListsLicencesAndShowsTheVenue()
        {
            var app = new AppRun();
            app.Run("tab 4");
            // Each licence row shows the package id and authors; tapping one opens its licence
            // address.
            var licences = app.Tap("Lizenzen");
            Assert.Contains("Newtonsoft.Json | James Newton-King", licences);
            Assert.Contains("ZXing.Net | Michael Jahn", licences);
            app.Tap("Newtonsoft.Json");
            Assert.Contains("OPEN https://licenses.nuget.org/MIT", app.Log);

            app.Run("back");
            var venue = app.Tap("Veranstaltungsort");
            Assert.Contains("Map centre 49.185251, 9.172550", venue);
            // The map is centred on the venue pin, and the pin's label and address follow.
            Assert.Contains("Pin musterhaus (Muster Handel eG) at 49.185251, 9.172550\nMuster Handel eG\nmusterhaus\nMusterweg 12\n12345 Musterstadt", venue);
            app.Tap("Navigation");
            // Navigation opens an Apple Maps route to the address, with spaces written as +.
            Assert.Contains("OPEN http://maps.apple.com/?daddr=Musterweg+12+12345+Musterstadt&dirflg=d", app.Log);
        }
    }
}
