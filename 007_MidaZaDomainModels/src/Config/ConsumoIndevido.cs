/*
 * Adds counters to the key fields and derives from the nested ConsumoIndevidoQuantities whether
 * the limit is reached.
 */
namespace MidaZa.Domain.Models.Config
{
    public class ConsumoIndevido : ConsumoIndevidoKey
    {
        public ConsumoIndevidoQuantities ConsumoIndevidoQuantities { get; set; }
        /// <summary>
        /// True when the nested Quantity is positive and not below its MaxTries. Quantity 3 with
        /// MaxTries 3 gives true, and Quantity 2 gives false. A null ConsumoIndevidoQuantities
        /// throws here.
        /// </summary>
        public bool IsConsumoIndevido => this.ConsumoIndevidoQuantities.Quantity > 0
                                         && !(this.ConsumoIndevidoQuantities.Quantity < this.ConsumoIndevidoQuantities.MaxTries);
        public int MaxTries { get; set; }
        public long Quantity { get; set; }
    }
}
