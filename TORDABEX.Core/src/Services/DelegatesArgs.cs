using System;
using TORDABEX.Core.Entities.DataLogic;

namespace TORDABEX.Services
{
    /// <summary>
    /// Event Delegate of the Client's HandleNotifications method.
    /// </summary>
    /// <remarks>
    /// Defines the signature of the HandleNotifications event of the ISubscriptorService.
    /// </remarks>
    /// <param name="sender">ISubscriptorService instance.</param>
    /// <param name="e">ClientNotifiedEventArgs</param>
    public delegate void ClientNotifiedEventHandler(object sender, ClientNotifiedEventArgs e);

    /// <summary>
    /// Event Delegate of the Client's HandleGetAsync method.
    /// </summary>
    /// <remarks>
    /// Defines the signature of the HandleGetAsync event of the ISubscriptorService.
    /// </remarks>
    /// <param name="sender">ISubscriptorService instance.</param>
    /// <param name="e">ClientAsyncResultEventArgs</param>
    public delegate void ClientAsyncResultEventHandler(object sender, ClientAsyncResultEventArgs e);

    /// <summary>
    /// Event Delegate of the Client's FifthLayerEvent.
    /// </summary>
    /// <param name="sender">ISubscriptorService object</param>
    /// <param name="e">FifthLayerEventArgs object </param>    
    public delegate void FifthLayerEventHandler(object sender, FifthLayerEventArgs e);

    /// <summary>
    /// Event Delegate of the Client's Exception event.
    /// </summary>
    /// <param name="sender">this instance.</param>
    /// <param name="e">ExceptionsArg object.</param>
    public delegate void ExceptionsHandler(object sender, ExceptionsArg e);
}
