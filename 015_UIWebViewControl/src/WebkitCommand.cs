/*
 * Lists the browser actions that can be requested, with None as the zero default value.
 */
namespace UIWebViewControl
{
    enum WebkitCommand
    {
        None,
        Load,
        Stop,
        Reload,
        GoForward,
        GoBack,
        Close,
        Focus
    }
}
