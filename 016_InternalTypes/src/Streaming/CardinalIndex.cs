namespace InternalTypes.Streaming
{
   /// <summary>
   /// Index of the first stream of a type (the index argument of the stream calls, e.g.
   /// IConvertIP.SetStreamState, and StreamConnectionBase.Index).
   /// </summary>
   public static class CardinalIndex
   {
      public const int Primary = 0;
   }
}
