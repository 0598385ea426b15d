/*
 * Cancel command for a single title object that passes the target id to its base. It keeps the
 * instance id, the target id and, only when it is assigned, the initial duration.
 */
using System;
using vfcore;
using Braveren.TaltaNia;

namespace Braveren.PixiePro.Services.ServerUtils.VideoEngine
{
    [Serializable]
    class CTitleCancelCommand : SingleObjectCancelCommand
    {
        private NGID _targetId;
        private uint _instanceId;
        private MTime? _tDuration;
        public CTitleCancelCommand(uint InstanceId, NGID targetId, MTime initialDuration)
            : base(targetId)
        {
            _instanceId = InstanceId;
            _targetId = targetId;
            // An unassigned duration leaves _tDuration null, so "no duration" is kept apart from
            // any real one.
            if (initialDuration.IsAssigned)
                _tDuration = initialDuration;
        }
    }

}
