namespace Peldevio.ApplicationFramework.Transfer
{
    /// <summary>
    /// starts and stops the communication server
    /// </summary>
    public enum CommunicationServerActionEnum
    {
        StartCommunicationServer,
        StopCommunicationServer,
    }
}
