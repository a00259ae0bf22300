// Stand-in for SignalR's dynamic client proxies (both servers): a call made on it is queued for the
// connections it stands for. On the old server's Clients, [name] and Group(name) pick a connection
// or group by name, and Caller the connection whose call created the hub.
using System.Dynamic;
using System.Threading.Tasks;

namespace SignalR.Infrastructure
{
    public sealed class ClientProxy : DynamicObject
    {
        private readonly HubBus _bus;
        private readonly string _hub;
        private readonly Target _target;
        private readonly string _key;
        private readonly string _callerId;

        internal ClientProxy(HubBus bus, string hub, Target target, string key, string callerId)
        {
            _bus = bus;
            _hub = hub;
            _target = target;
            _key = key;
            _callerId = callerId;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            if (_target == Target.All && binder.Name == "Group" && args.Length == 1)
            {
                result = new ClientProxy(_bus, _hub, Target.Named, (string)args[0], _callerId);
                return true;
            }
            _bus.Send(_hub, _target, _key, binder.Name, args);
            result = Task.FromResult<object>(null);
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            result = new ClientProxy(_bus, _hub, Target.Named, (string)indexes[0], _callerId);
            return true;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = binder.Name == "Caller" ? new ClientProxy(_bus, _hub, Target.Connection, _callerId, _callerId) : null;
            return result != null;
        }
    }
}
