namespace welvitec.ECOPlatform.DataDictionary.Database
{
    /// <summary>
    /// Источики данных, из которых возможна выгрузка контактов в MCR (?)
    /// </summary>
    public enum ExchangeSourceType
    {
        /// <summary>
        /// Values are not contiguous, so do not treat them as indices into an array.
        /// </summary>
        AnyPublicFolder = 1,
        MasterContactRepository = 3,
        /// <summary>
        /// Minus one selects all known fields, with no filter by source.
        /// </summary>
        AllKnownFields = -1
    }
}
