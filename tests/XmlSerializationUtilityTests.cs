using System.Collections.Generic;
using Drarenor.Utils;
using Xunit;

namespace Tests
{
    public class Sample
    {
        public string Name;
        public List<double> Values;
    }

    public class XmlSerializationUtilityTests
    {
        [Fact]
        public void SerializeThenDeserializeAndCopyGiveBackAnEqualObject()
        {
            var sample = new Sample { Name = "root <&> node", Values = new List<double> { 1.5, -2 } };

            var xml = XmlSerializationUtility.Serialize(sample);
            var read = XmlSerializationUtility.Deserialize<Sample>(xml);
            var copy = XmlSerializationUtility.Copy(sample);

            Assert.Contains("<Name>root &lt;&amp;&gt; node</Name>", xml);
            foreach (var result in new[] { read, copy })
            {
                Assert.NotSame(sample, result);
                Assert.Equal(sample.Name, result.Name);
                Assert.Equal(sample.Values, result.Values);
            }
        }
    }
}
