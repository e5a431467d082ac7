/*
 * Carries the outcome of an interaction attempt as a success flag, a message and an optional
 * payload; both factories default the message to an empty string, and Failed never sets Data.
 */
namespace AlriVia.Scripts.Core.InteractionSystem
{
    public class InteractionResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        public static InteractionResult Succeeded(string message = "", object data = null)
        {
            return new InteractionResult { Success = true, Message = message, Data = data };
        }

        public static InteractionResult Failed(string message = "")
        {
            return new InteractionResult { Success = false, Message = message };
        }
    }
}
