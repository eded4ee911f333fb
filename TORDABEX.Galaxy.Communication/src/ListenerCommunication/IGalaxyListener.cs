namespace TORDABEX.Galaxy.Communication.ListenerCommunication
{
    /// <summary>Receives the panel's events until stopped; each contact resets its disconnection timer.</summary>
    public interface IGalaxyListener
    {
        GalaxyTimer GalaxyTimer { get; set; }

        void Start();

        void Stop();
    }
}
