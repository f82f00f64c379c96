/*
 * Generic envelopes hold one item or an array of items, plus an optional error; either part may be
 * null after deserialization.
 */
using Bling.Core.Models;

namespace BlingImportador.DTOs
{
    public class ApiResponse<T> where T : IApiResponseDataItem
    {
        public T? data { get; set; }
        public ApiErrorResponse? error { get; set; }
    }

    public class ApiResponseLista<DataItem> where DataItem : IApiResponseDataItem
    {
        public DataItem[]? data { get; set; }
        public ApiErrorResponse? error { get; set; }
    }
}
