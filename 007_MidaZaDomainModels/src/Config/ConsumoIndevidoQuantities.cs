/*
 * Counter with a limit. ReachMaxAllowedValue turns true once Quantity is positive and at least
 * MaxTries, for example 5 of 5.
 */
namespace MidaZa.Domain.Models.Config
{
    public class ConsumoIndevidoQuantities
    {
        public int MaxTries { get; set; }
        public long Quantity { get; set; }
        public bool ReachMaxAllowedValue => Quantity > 0 && !(Quantity < MaxTries);
        public int SefazMaxAttempts { get; set; }
    }
}
