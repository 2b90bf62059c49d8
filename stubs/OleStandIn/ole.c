/* Plain stand-in for the COM and OLE entry points that OPCDriverManager calls (ole32.dll: CoInitialize,
   CoUninitialize; oleaut32.dll: OleCreatePropertyFrame). There is no COM on this system: the calls succeed
   (S_OK) and the property frame shows nothing, so ShowModal runs through. Built as libole32.so and
   liboleaut32.so, which Mono finds for "ole32.dll" and "oleaut32.dll". */
int CoInitialize(void *reserved) { return 0; }
void CoUninitialize(void) { }
int OleCreatePropertyFrame(void *owner, unsigned x, unsigned y, const void *caption, unsigned objectCount,
                           void **objects, unsigned pageCount, void *pageClsids, unsigned lcid, unsigned reserved,
                           void *reserved2) { return 0; }
