/*
 * Wraps any reference-type payload and is built only through Create, though Payload stays publicly
 * settable afterwards.
 */
namespace Client.Models.Validation
{
    public class ContextValidation<T> where T : class
    {
        private ContextValidation()
        {
        }

        public T Payload { get; set; }

        public static ContextValidation<T> Create(T payload)
        {
            return new ContextValidation<T>
            {
                Payload = payload
            };

        }
    }
}
