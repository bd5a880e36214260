namespace Calvatro.Model
{
    /// <summary>
    /// Home collection charge of a city: DeliveryAmt is charged below ThreshHoldAmt.
    /// </summary>
    public class DeliveryCharge
    {
        public long Id { get; set; }
        public string City_Id { get; set; }
        public string ThreshHoldAmt { get; set; }
        public string DeliveryAmt { get; set; }
    }
}
