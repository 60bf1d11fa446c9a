/*
 * Round-trips an Order through the JSON and XML methods of Serializer<T>: strings, files, streams
 * and byte arrays, in both static and instance forms. After each trip, both properties are
 * compared with Sample, so a lost non-ASCII name or number fails the test. Files use unique temp
 * names. The save-twice cases check that the second save's content is the one read back.
 */
using System;
using System.IO;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class SerializerTests
    {
        public class Order
        {
            public string Customer { get; set; }
            public int Quantity { get; set; }
        }

        /// <summary>
        /// The Hebrew customer name checks that non-ASCII text survives each encoding path.
        /// </summary>
        private static readonly Order Sample = new Order { Customer = "דנה", Quantity = 3 };

        private static string TempFile()
        {
            return Path.Combine(Path.GetTempPath(), "ralriza-serializer-" + Guid.NewGuid().ToString("N"));
        }

        private static void AssertSample(Order order)
        {
            Assert.Equal(Sample.Customer, order.Customer);
            Assert.Equal(Sample.Quantity, order.Quantity);
        }

        [Fact]
        public void JsonRoundTripsThroughStringAndFile()
        {
            AssertSample(Serializer<Order>.ReadFromJsonString(Serializer<Order>.SaveToJson(Sample)));
            string file = TempFile();
            Serializer<Order>.SaveToJSonFile(new Order { Customer = "old" }, file);
            // The second save to the same path must replace the first object.
            Serializer<Order>.SaveToJSonFile(Sample, file);
            AssertSample(Serializer<Order>.ReadJSonFromFile(file));
            // The dynamic reader returns a string-keyed dictionary, and the assertion expects
            // Quantity as a boxed int equal to 3.
            Assert.Equal(3, ((System.Collections.Generic.Dictionary<string, object>)Serializer<Order>.ReadDynamicFromJsonString(File.ReadAllText(file)))["Quantity"]);
        }

        [Fact]
        public void XmlRoundTripsThroughStringStreamAndBytes()
        {
            string text;
            Serializer<Order>.SaveToString(Sample, out text);
            AssertSample(Serializer<Order>.ReadFromString(text));
            // This uses the instance form with an extra flag, and its output must still be
            // readable by the static reader.
            new Serializer<Order>().SaveToString(Sample, out text, true);
            Order order = null;
            // The ref overload fills a variable that starts out null.
            Serializer<Order>.ReadFromString(ref order, text);
            AssertSample(order);

            Stream stream = new MemoryStream();
            // The stream is passed by ref and is not rewound before ReadFromStream, so reading
            // works from the state SaveToStream leaves it in.
            Serializer<Order>.SaveToStream(Sample, ref stream);
            AssertSample(Serializer<Order>.ReadFromStream(stream));
            AssertSample(Serializer<Order>.ReadFromByteArray(Serializer<Order>.SaveToByteArray(Sample)));
            // This overload returns the XML text directly instead of through an out parameter.
            AssertSample(Serializer<Order>.ReadFromString(Serializer<Order>.SaveToString(Sample)));
        }

        [Fact]
        public void ASecondSaveToTheSameFileIsReadBack()
        {
            // Both values of the complex flag are tried, and ReadFromFile takes no flag, so it
            // must read files written either way.
            foreach (bool complex in new[] { false, true })
            {
                string file = TempFile();
                Serializer<Order>.SaveToFile(new Order { Customer = "first", Quantity = 1 }, file, complex);
                Serializer<Order>.SaveToFile(Sample, file, complex);
                AssertSample(Serializer<Order>.ReadFromFile(file));
                Order order = null;
                Serializer<Order>.ReadFromFile(ref order, file);
                AssertSample(order);
            }
        }
    }
}
