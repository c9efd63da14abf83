namespace FenreTra.Portable.Models
{
    /// <summary>
    /// The documents of the plan not used yet (Obj); cached as "CountDocument" and read back as Reply&lt;int&gt;.
    /// </summary>
    public class CountDocuments : Reply<int>
    {
    }
}
