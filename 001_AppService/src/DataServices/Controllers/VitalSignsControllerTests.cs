using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace DataServices.Controllers
{
    [GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("vitalsigns")]
    public abstract class VitalsignsControllerBase : ControllerBase
    {
        [HttpGet]
        [Route("data", Name = "GetData")]
        public abstract Task<ActionResult<IList<KeyValuePair>>> GetData(CancellationToken cancellationToken = default);
    }

    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class KeyValuePair
    {
        IDictionary<string, object> _additionalProperties;

        [JsonConstructor]
        public KeyValuePair()
        {
        }

        public KeyValuePair(string key, object value)
        {
            Key = key;
            Value = value;
        }

        [JsonProperty("key", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; init; }

        [JsonProperty("value", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public object Value { get; init; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalProperties
        {
            get => _additionalProperties ??= new Dictionary<string, object>();
            set => _additionalProperties = value;
        }
    }

    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AllData : Collection<KeyValuePair>
    {
        [JsonConstructor]
        public AllData()
        {
        }
    }

    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ErrorResponseStatus
    {
        [JsonConstructor]
        public ErrorResponseStatus()
        {
        }

        public ErrorResponseStatus(IDictionary<string, object> additionalProperties, string exceptionType, string message)
        {
            ExceptionType = exceptionType;
            Message = message;
            AdditionalProperties = additionalProperties;
        }

        [JsonProperty("exceptionType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ExceptionType { get; init; }

        [JsonProperty("message", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; init; }

        [JsonProperty("additionalProperties", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public IDictionary<string, object> AdditionalProperties { get; init; }
    }

    [Consumes("application/json")]
    [Produces("application/json")]
    public class VitalSignsController : VitalsignsControllerBase
    {
        public VitalSignsController()
        {
        }

        public override Task<ActionResult<IList<KeyValuePair>>> GetData(CancellationToken cancellationToken = default)
        {
            var data = new List<KeyValuePair>();
            return Task.FromResult<ActionResult<IList<KeyValuePair>>>(new OkObjectResult(data));
        }
    }
}
