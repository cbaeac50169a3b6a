/*
 * Sends an empty request to the "test" endpoint and ignores the reply; the returned frame is the
 * only result.
 */
using ProtoBuf;
using UnityEngine;
using UnityEngine.Assertions;

namespace CardDefense
{
    public class TestService : AService
    {

        public TestService()
        {
        }

        public NetworkFrame TestDate()
        {
            var request = NewRequestModel();

            return Send("test", request, (response) =>
            {
            });

        }
    }
}
