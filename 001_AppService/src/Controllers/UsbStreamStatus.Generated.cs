using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("status.usbstream")]
    public class UsbStreamStatus : StreamStatusBase, System.IEquatable<UsbStreamStatus>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public UsbStreamStatus()
        {
        }

        public UsbStreamStatus(int index, bool? isEncrypted, bool isUsbLocal, string sdpUrl, StreamConnectionStatus? streamConnectionStatus, string streamLabel, StreamType streamType) : base(index, isEncrypted, sdpUrl, streamConnectionStatus, streamLabel, streamType)
        {
            IsUsbLocal = isUsbLocal;
        }

        [System.Text.Json.Serialization.JsonPropertyName("isUsbLocal")]
        public bool IsUsbLocal { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as UsbStreamStatus);
        }
        public bool Equals(UsbStreamStatus other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return
                (StreamType == other.StreamType || StreamType.Equals(other.StreamType))
                    &&
                (Index == other.Index || Index.Equals(other.Index))
                    &&
                (IsUsbLocal == other.IsUsbLocal || IsUsbLocal.Equals(other.IsUsbLocal))
                    &&
                (StreamConnectionStatus == other.StreamConnectionStatus);

        }

        public override int GetHashCode()
        {
            return (StreamType, Index, IsUsbLocal, StreamConnectionStatus).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(StreamType)} = {StreamType}, {nameof(Index)} = {Index}, {nameof(IsUsbLocal)} = {IsUsbLocal}" +
                $", {nameof(StreamConnectionStatus)} = {StreamConnectionStatus}" + " }";
        }
    }
}
