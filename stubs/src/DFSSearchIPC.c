/* Stand-in for DFSSearchIPC.dll, the client library of the search service that DFSSearchUI and
   DFSSearchPetalEngine talk to. Only DataReport, the data report event, is stood in for: it
   records "DataReport(eventId, json)" in the file named by DFSSEARCHIPC_CALLS, else stderr. */
#include "record.h"

void DataReport(const uint16_t *eventId, const uint16_t *json)
{
    char *id = utf16_to_utf8(eventId), *text = utf16_to_utf8(json);
    stub_record("DFSSEARCHIPC_CALLS", "DataReport(%s, %s)", id, text);
    free(id);
    free(text);
}
