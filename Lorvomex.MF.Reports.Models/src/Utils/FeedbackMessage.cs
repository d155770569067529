namespace Lorvomex.MF.Reports.Models.Utils
{
    /// <summary>
    /// Outcome of an action and the message shown to the worker.
    /// </summary>
    public class FeedbackMessage
    {
        public FeedbackMessage(bool isSuccess, string messageToUser = "")
        {
            IsSuccess = isSuccess;
            MessageToUser = messageToUser;
        }

        public bool IsSuccess { get; set; }
        public string MessageToUser { get; set; }
    }
}
