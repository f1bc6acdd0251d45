/*
 * Defines the status enum and the service contracts, most of which view models resolve through
 * Xamarin.Forms DependencyService. The contracts cover local session storage, session download,
 * feedback storage and submission, and barcode images.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DRABETRO.Services;
using DRABETRO.Model;

namespace DRABETRO
{
	/// <summary>
	/// Error is declared first, so a wrapper whose Status is never assigned reads as Error.
	/// </summary>
	public enum StatusCode { Error, Success }
}

namespace DRABETRO.Services
{
	// Services
	public interface IBarcodeGenerator
	{
		Xamarin.Forms.ImageSource GenerateBarcode(string code);
	}

	public interface IPersistenceService
	{
		SessionWrapper GetAllSessions();

		Session GetSessionById(long id);

		IList<Speaker> GetAllSpeakers();

		void UpdateAllSessions(IList<Session> Sessions);
	}

	public interface IOnlineService
	{
		Task<SessionWrapper> GetAllSessions();
	}

    public interface IFeedbackService
    {
        int GetFeedbackForSession(long id);
        void UpdateFeedbackForSessionId(long id, int stars);
        IList<Session> GetSessionsWithFeedback();
        Task<FeedbackWrapper> SubmitFeedback(int catering, int organisation, string comment);
    }
}
