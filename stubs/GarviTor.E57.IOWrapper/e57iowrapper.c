/* Stand-in for the native E57 writer library GarviTor.E57.IOWrapper.dll that 124's E57FileBuilderWrapper
 * calls through P/Invoke. The native E57 writer is not here, so no E57 file can be written: the builder is
 * created, and opening a file reports through the error reporter that E57 writing is not available and
 * fails; every later step fails the same way. Built by GarviTor.E57.IOWrapper.csproj with the C compiler. */
#include <stdlib.h>

typedef void (*message_reporter)(const char *message);

typedef struct
{
    message_reporter info;
    message_reporter error;
} e57_file_builder;

static const char *s_NotAvailable =
    "E57 writing is not available: the native E57 writer (GarviTor.E57.IOWrapper) is a stand-in here.";

static int not_available(void *instance)
{
    e57_file_builder *builder = (e57_file_builder *)instance;
    if (builder != NULL && builder->error != NULL)
        builder->error(s_NotAvailable);
    return 0;
}

void *CreateE57FileBuilder(message_reporter infoReporter, message_reporter errorReporter)
{
    e57_file_builder *builder = calloc(1, sizeof(e57_file_builder));
    if (builder != NULL)
    {
        builder->info = infoReporter;
        builder->error = errorReporter;
    }
    return builder;
}

void DisposeE57FileBuilder(void *instance) { free(instance); }

void SetGlobalSensorMetaData(void *instance, const char *vendor, const char *model, const char *serial) { }

int OpenWriter(void *instance, const char *outputFilePath) { return not_available(instance); }
int CreateNextScan(void *instance, int pointCount) { return not_available(instance); }
int SetCartesianPoints(void *instance, const double *x, const double *y, const double *z) { return not_available(instance); }
int SetSphericalPoints(void *instance, const double *r, const double *a, const double *e) { return not_available(instance); }
int SetIndicesToUse(void *instance, const int *indices) { return not_available(instance); }
int SetSphericalInvalidStateField(void *instance, const int *states) { return not_available(instance); }
int SetCartesianInvalidStateField(void *instance, const int *states) { return not_available(instance); }
int SetScanName(void *instance, const char *name) { return not_available(instance); }
int SetPointScalarValue(void *instance, double value) { return not_available(instance); }
int SetScanNormals(void *instance, const double *x, const double *y, const double *z) { return not_available(instance); }
int SetScanIntensity(void *instance, const unsigned short *intensity) { return not_available(instance); }
int SetIntensityInvalidStateField(void *instance, const int *states) { return not_available(instance); }
int SetScanRGB(void *instance, void **rgb) { return not_available(instance); }
int SetColourInvalidStateField(void *instance, const int *states) { return not_available(instance); }
int SetScanTime(void *instance, const double *time) { return not_available(instance); }
int SetTimeStampInvalidStateField(void *instance, const int *states) { return not_available(instance); }
int IncludeInvalidTimeStampsInBounds(void *instance) { return not_available(instance); }
int SetScanRowColumn(void *instance, const int *rows, const int *columns, int orderByColumn) { return not_available(instance); }
int SetScanTranslation(void *instance, double x, double y, double z) { return not_available(instance); }
int SetScanRotation(void *instance, double w, double x, double y, double z) { return not_available(instance); }
int OverrideSphericalBounds(void *instance, double rMin, double rMax, double eMin, double eMax, double aStart, double aEnd) { return not_available(instance); }
int OverrideStructuredRowColumnIndexBounds(void *instance, int rMin, int rMax, int cMin, int cMax) { return not_available(instance); }
int SetIntensityBounds(void *instance, unsigned short minimum, unsigned short maximum) { return not_available(instance); }
int SetColourBounds(void *instance, unsigned short minimum, unsigned short maximum) { return not_available(instance); }
int WriteScan(void *instance) { return not_available(instance); }
void CreateNextImage(void *instance, const char *imagePath, int linkToLastScan) { not_available(instance); }
int SetImageName(void *instance, const char *name) { return not_available(instance); }
int SetImageDescription(void *instance, const char *description) { return not_available(instance); }
int SetImageAcquisitionTime(void *instance, double time) { return not_available(instance); }
int SetImageTranslation(void *instance, double x, double y, double z) { return not_available(instance); }
int SetImageRotation(void *instance, double w, double x, double y, double z) { return not_available(instance); }
int WriteImage(void *instance) { return not_available(instance); }
int GetLastScanUUID(void *instance, char *uuid, int uuidBufferSize) { return not_available(instance); }
int CloseWriter(void *instance) { return not_available(instance); }
