/*
 * Unit tests of the app's rules: date texts, value converters, the star control and when Submit is
 * enabled. They also cover what PersistenceService, FeedbackService and the settings keep across a
 * restart, reading session times from JSON, and decoding the voucher QR code back to its text. The
 * restart test imitates a restart by copying one HOME into a new one and reading it with new
 * service objects; tests that need Application.Current start an AppRun first.
 */
using DRABETRO.Model;
using DRABETRO.Services;
using DRABETRO.ViewModel;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;
using ZXing;

namespace DRABETRO.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// A 45-minute session starting at the given local time.
        /// </summary>
        static Session At(DateTime start) => new Session { start = new DateTimeOffset(start), end = new DateTimeOffset(start.AddMinutes(45)) };

        /// <summary>
        /// Passes only the value; parameter and culture are null.
        /// </summary>
        static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, null);

        [Fact]
        public void DateTextsSayTodayTomorrowOrTheDate()
        {
            var today = DateTime.Today.AddHours(9);
            var other = new DateTime(2017, 11, 23, 9, 0, 0);
            // Today and tomorrow get German words and a range without spaces, e.g. Heute
            // 09:00–09:45; other days get the day and month name and a spaced hyphen, and
            // GetDisplayName gives the times alone with a spaced en dash.
            Assert.Equal("Heute 09:00", DateToolKit.GetTimeString(new DateTimeOffset(today)));
            Assert.Equal("Morgen 09:00", DateToolKit.GetTimeString(new DateTimeOffset(today.AddDays(1))));
            Assert.Equal("23. November, 09:00", DateToolKit.GetTimeString(new DateTimeOffset(other)));
            Assert.Equal("Heute 09:00–09:45", DateToolKit.GetDetailDisplayName(At(today)));
            Assert.Equal("Morgen 09:00–09:45", DateToolKit.GetDetailDisplayName(At(today.AddDays(1))));
            Assert.Equal("23. November, 09:00 - 09:45", DateToolKit.GetDetailDisplayName(At(other)));
            Assert.Equal("09:00 – 09:45", DateToolKit.GetDisplayName(At(other)));
        }

        [Fact]
        public void TagColoursAndVisibilityConverters()
        {
            // Starting an app sets Application.Current, whose Primary resource is the colour for a
            // session without a tag.
            new AppRun();
            var tag = new SessionTagConverter();
            Assert.Equal(Color.FromHex("1abc9c"), Convert(tag, "SESSION"));
            Assert.Equal(Color.FromHex("34495e"), Convert(tag, "WORKSHOP"));
            Assert.Equal(Color.FromHex("9b59b6"), Convert(tag, "KEYNOTE"));
            Assert.Equal(Application.Current.Resources["Primary"], Convert(tag, null));
            Assert.Equal(Color.FromHex("9b59b6"), Convert(new MagicSessionTagConverter(), "KEYNOTE"));

            var full = new Session { tag = "SESSION", description = "Text", location = new Location { name = "Saal 1" }, speakers = new List<Speaker> { new Speaker() } };
            var empty = new Session { description = " ", location = new Location(), speakers = new List<Speaker>() };
            // Each visibility converter is true for a session with a tag, a description, a
            // location name and speakers, and false for no tag, blank text, a nameless location or
            // no speakers.
            foreach (var converter in new IValueConverter[] { new TagVisibleConverter(), new AbstractVisibleConverter(), new LocationsVisibleConverter(), new SpeakersVisibleConverter() })
            {
                Assert.True((bool)Convert(converter, full));
                Assert.False((bool)Convert(converter, empty));
            }
            // A session without any location object also hides the location.
            Assert.False((bool)Convert(new LocationsVisibleConverter(), new Session()));
            // ListVisibleConverter is true when there is nothing to list, whether the list is
            // empty or null, and false once it holds a session.
            Assert.True((bool)Convert(new ListVisibleConverter(), new List<Session>()));
            Assert.True((bool)Convert(new ListVisibleConverter(), null));
            Assert.False((bool)Convert(new ListVisibleConverter(), new List<Session> { full }));
            Assert.True((bool)Convert(new StringIsNullOrWhitespaceConverter(), " "));
            Assert.False((bool)Convert(new StringIsNullOrWhitespaceConverter(), "DRB-1"));
            Assert.False((bool)Convert(new StringIsNotNullOrWhitespaceConverter(), null));
            Assert.True((bool)Convert(new StringIsNotNullOrWhitespaceConverter(), "DRB-1"));
        }

        [Fact]
        public void StarsFollowTapsOnlyWhenTouchable()
        {
            var control = new FeedbackControl { Touchable = false };
            var stars = ((StackLayout)control.Content).Children.Cast<Image>().ToList();
            void Tap(int n) => stars[n - 1].GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(stars[n - 1]);
            // Taps are ignored while Touchable is false: the count stays 0 and all stars stay
            // clear.
            Tap(3);
            Assert.Equal(0, control.FeedbackCount);
            Assert.All(stars, s => Assert.Equal("star_clear.png", s.Source.ToString()));
            control.Touchable = true;
            // Tapping the third star sets the count to 3 and fills stars one to three.
            Tap(3);
            Assert.Equal(3, control.FeedbackCount);
            Assert.Equal(new[] { "star_fill.png", "star_fill.png", "star_fill.png", "star_clear.png", "star_clear.png" }, stars.Select(s => s.Source.ToString()));
        }

        [Fact]
        public void SubmitIsEnabledOnceSomethingIsGiven()
        {
            var vm = new FeedbackViewModel();
            var changes = 0;
            vm.Submit.CanExecuteChanged += (s, e) => changes++;
            // Submit needs a non-blank comment, a rating above zero for organisation or catering,
            // or a session list; any one of these is enough.
            Assert.False(vm.Submit.CanExecute(null));
            vm.Comment = "  ";
            Assert.False(vm.Submit.CanExecute(null));
            vm.Comment = "Gut";
            Assert.True(vm.Submit.CanExecute(null));
            vm.Comment = null;
            vm.Organisation = 2;
            Assert.True(vm.Submit.CanExecute(null));
            vm.Organisation = 0;
            vm.Catering = 1;
            Assert.True(vm.Submit.CanExecute(null));
            vm.Catering = 0;
            Assert.False(vm.Submit.CanExecute(null));
            vm.Sessions = new List<Session> { new Session() };
            Assert.True(vm.Submit.CanExecute(null));
            // The test fixes the number of CanExecuteChanged events over these eight property sets
            // at seven.
            Assert.Equal(7, changes);
        }

        [Fact]
        public void SessionsRatingsAndVoucherSurviveARestart()
        {
            var home = AppRun.NewHome();
            // A fresh HOME holds no stored sessions, which reads as an Error status.
            Assert.Equal(StatusCode.Error, new PersistenceService().GetAllSessions().Status);
            var sessions = JsonConvert.DeserializeObject<List<Session>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "sessions.json")));
            new PersistenceService().UpdateAllSessions(sessions);
            // Storing the same list twice must leave each session once, as the title comparison
            // below checks.
            new PersistenceService().UpdateAllSessions(sessions);
            var feedback = new FeedbackService();
            feedback.UpdateFeedbackForSessionId(3, 2);
            // The second rating for session 3 replaces the first, so 5 is read back.
            feedback.UpdateFeedbackForSessionId(3, 5);
            Helpers.Settings.Voucher_2017 = "DRB-TEST";

            var restarted = AppRun.NewHome();
            // Copies every file under the old HOME to the same relative path under the new one;
            // NewHome has already pointed HOME there.
            foreach (var file in Directory.GetFiles(home, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file.Replace(home, restarted)));
                File.Copy(file, file.Replace(home, restarted));
            }
            var persistence = new PersistenceService();
            var stored = persistence.GetAllSessions();
            Assert.Equal(StatusCode.Success, stored.Status);
            // Titles come back in the order they were stored.
            Assert.Equal(sessions.Select(s => s.title), stored.Sessions.Select(s => s.title));
            var two = persistence.GetSessionById(2);
            Assert.Equal(new[] { "Jonas Keller", "Lea Wolf" }, two.speakers.Select(s => s.name));
            // The location name, start and end of session 2 survive storage; sessions[1] is that
            // session in the data file.
            Assert.Equal(("Saal 1", sessions[1].start, sessions[1].end), (two.location.name, two.start, two.end));
            // An unknown id gives null rather than an error.
            Assert.Null(persistence.GetSessionById(42));
            // Anna Berger has two sessions but is listed once.
            Assert.Equal(new[] { "Anna Berger", "Jonas Keller", "Lea Wolf" }, persistence.GetAllSpeakers().Select(s => s.name));
            var rated = new FeedbackService().GetSessionsWithFeedback().Single();
            Assert.Equal(("Offline-Daten mit Realm", 5), (rated.title, rated.feedback));
            Assert.Equal("DRB-TEST", Helpers.Settings.Voucher_2017);
        }

        [Fact]
        public void SessionTimesWithoutOffsetAreUtc()
        {
            // The start has no offset and is read as UTC; the JSON key ende fills end, whose
            // 11:00+01:00 is 10:00 UTC.
            var session = JsonConvert.DeserializeObject<Session>("{\"start\":\"2017-11-23T09:00:00\",\"ende\":\"2017-11-23T11:00:00+01:00\"}");
            Assert.Equal(new DateTimeOffset(2017, 11, 23, 9, 0, 0, TimeSpan.Zero), session.start);
            // The offset is checked on its own because DateTimeOffset equality compares only the
            // instant.
            Assert.Equal(TimeSpan.Zero, session.start.Offset);
            Assert.Equal(new DateTimeOffset(2017, 11, 23, 10, 0, 0, TimeSpan.Zero), session.end);
            // Written back in round-trip form with the +00:00 offset.
            Assert.Contains("\"start\":\"2017-11-23T09:00:00.0000000+00:00\"", JsonConvert.SerializeObject(session));
        }

        [Fact]
        public void VoucherQRCodeDecodesBackToTheVoucher()
        {
            var generator = new BarcodeGenerator();
            // No text gives no image.
            Assert.Null(generator.GenerateBarcode(null));
            var image = new MemoryStream();
            ((StreamImageSource)generator.GenerateBarcode("DRB-1234ABCD")).Stream(CancellationToken.None).Result.CopyTo(image);
            var bmp = image.ToArray();
            // The pixels start at byte 54, and the width and height sit at offsets 18 and 22; the
            // height is negated back to positive for the BGRA decode.
            var result = new BarcodeReaderGeneric().Decode(bmp[54..], BitConverter.ToInt32(bmp, 18), -BitConverter.ToInt32(bmp, 22), RGBLuminanceSource.BitmapFormat.BGRA32);
            Assert.Equal("DRB-1234ABCD", result.Text);
        }
    }
}
