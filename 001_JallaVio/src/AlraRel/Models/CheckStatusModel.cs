/*
 * Holds a check outcome: a success flag, code, message and identifier.
 */
namespace AlraRel.Models
{
    public class CheckStatusModel
    {
        public bool Ok { get; set; }

        public string Code { get; set; }

        public string Message { get; set; }

        public string Id { get; set; }
    }
}
