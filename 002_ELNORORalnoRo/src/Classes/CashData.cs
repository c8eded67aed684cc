/*
 * Holds one cached entry: a layer index and the image bytes fetched for it.
 */
namespace ELNORO.RalnoRo.Classes
{
    public class CashData
    {
        public int Index { get; set; }

        public byte[] Data { get; set; }

        public CashData()
        {
   
        }

        public CashData(int index, byte[] data)
        {
            Index = index;
            Data = data;
        }
    }
}
