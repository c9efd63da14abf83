namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Envelope of every server answer: Ok tells success, Msg the message, Obj the data and Total
    /// the number of records when the answer is a page of a list.
    /// </summary>
    public class Reply<T>
    {
        public bool Ok { get; set; }
        public string Msg { get; set; }
        public T Obj { get; set; }
        public decimal Total { get; set; }
    }
}
