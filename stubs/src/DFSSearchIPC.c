/* Stand-in for DFSSearchIPC.dll, the client library of the search service that DFSSearchUI and
   DFSSearchPetalEngine talk to. Only DataReport, the data report event, and SearchAll, the
   search-all request, are stood in for: each records its call, "DataReport(eventId, json)" or
   "SearchAll(device, type, version, seqId, keywords, queryTypes, size)", in the file named by
   DFSSEARCHIPC_CALLS, else stderr. */
#include "record.h"

#pragma pack(push, 1)
typedef struct {
    int32_t searchDeviceType, searchType, version, seqId;
    const uint16_t *keywords, *queryTypes;
    int32_t querySize;
} SearchAllParam;
#pragma pack(pop)

void DataReport(const uint16_t *eventId, const uint16_t *json)
{
    char *id = utf16_to_utf8(eventId), *text = utf16_to_utf8(json);
    stub_record("DFSSEARCHIPC_CALLS", "DataReport(%s, %s)", id, text);
    free(id);
    free(text);
}

void SearchAll(const SearchAllParam *param)
{
    char *keywords = utf16_to_utf8(param->keywords), *types = utf16_to_utf8(param->queryTypes);
    stub_record("DFSSEARCHIPC_CALLS", "SearchAll(%d, %d, %d, %d, %s, %s, %d)", param->searchDeviceType,
                param->searchType, param->version, param->seqId, keywords, types, param->querySize);
    free(keywords);
    free(types);
}
