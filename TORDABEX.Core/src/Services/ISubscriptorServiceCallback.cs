/*
 * Operations pushed to a client: notification batches, an async get result, a snippet event with
 * precondition, snippet name and JSON input, and exception reports with related data. Each is
 * request-reply (IsOneWay = false), so the sender waits until the client handler returns.
 */
using System.Collections.Generic;
using System.ServiceModel;
using TORDABEX.Core.Entities;
using TORDABEX.Core.Entities.DataLogic;
using TORDABEX.Core.Entities.Notifications;
using TORDABEX.Core.Entities.PhotoVideo;
using TORDABEX.Core.Entities.Detached;


namespace TORDABEX.Services
{
	public interface ISubscriptorServiceCallback
	{
		[OperationContract(IsOneWay = false)]
        void HandleNotifications(List<RawData> notifications);
        [OperationContract(IsOneWay = false)]
        void HandleGetAsync(RawData result);
        [OperationContract(IsOneWay = false)]
        void FifthLayerEvent(string precondition, string snippetname, string jsoninput);
        [OperationContract(IsOneWay = false)]
        void ExceptionEvent(List<string> exceptions, List<RawData> data);              
    }
}
