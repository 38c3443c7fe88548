/*
 * Deserialization target for one page of the product listing. The paging fields describe where
 * this page sits, and hasNext reports whether later pages exist. Each product lists its themes as
 * nested objects, and both nested classes live inside this type so the listing deserializes in a
 * single call.
 */
using System.Collections.Generic;

namespace Rendano.Helpers.Responses
{
    public class RendanoProductsResponse
    {
        public List<Product> products { get; set; }
        public int page { get; set; }
        public int pageLimit { get; set; }
        public int pageCount { get; set; }
        public int totalCount { get; set; }
        public bool hasNext { get; set; }
        public bool hasPrevious { get; set; }

        public class Theme
        {
            public int id { get; set; }
            public string thumbnail { get; set; }
            public string image { get; set; }
            /// <summary>
            /// The @ prefix lets the C# keyword be a property name, so the JSON key "default" maps
            /// here.
            /// </summary>
            public bool @default { get; set; }
        }
        public class Product
        {
            public int id { get; set; }
            public string title { get; set; }
            public string description { get; set; }
            public string slug { get; set; }
            public string image { get; set; }
            public bool featured { get; set; }
            public List<Theme> themes { get; set; }
        }


    }
}
