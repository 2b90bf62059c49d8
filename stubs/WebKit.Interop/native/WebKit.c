/* Stand-in for the native WebKit.dll entry points that UIWebViewControl imports (built as libWebKit.so,
   which Mono finds for "WebKit.dll"). The stand-in engine is managed code (WebKit.Interop), so COM
   registration and shutdown have nothing to do: each reports success (S_OK). */
int DllRegisterServer(void) { return 0; }
int DllUnregisterServer(void) { return 0; }
int shutDownWebKit(void) { return 0; }
