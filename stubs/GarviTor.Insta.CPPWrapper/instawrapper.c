/* Stand-in for the 360-camera SDK wrapper InstaSDKWrapper/GarviTor.Insta.CPPWrapper.dll that 025's InstaCSWrapper
 * calls through P/Invoke. The camera SDK is not here, so videos and images cannot be stitched and no gyro data or
 * frame times can be read from the camera files: every call fails and the error message functions report that the
 * camera SDK is not available. Built by GarviTor.Insta.CPPWrapper.csproj with the C compiler. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef void (*message_reporter)(const char *message);

static const char s_NotAvailable[] = "The 360-camera SDK is not available (GarviTor.Insta.CPPWrapper is a stand-in here).";

static int message_length(void) { return (int)(sizeof(s_NotAvailable) - 1); }

/* Copies the message as UTF-16 (the managed side passes a Unicode StringBuilder) and says an error occurred. */
static int8_t get_error(uint16_t *errorString, int maxLength)
{
    int i;
    for (i = 0; i < maxLength && i < message_length(); i++)
        errorString[i] = (uint16_t)s_NotAvailable[i];
    errorString[i] = 0;
    return 1;
}

static int8_t fail(int *errorMessageLength)
{
    *errorMessageLength = message_length();
    return 0;
}

void *CreateStitcherClass(void) { return calloc(1, 1); }
void *CreateMetaDataClass(void) { return calloc(1, 1); }
void DisposeStitcherClass(void *instance) { free(instance); }
void DisposeMetaDataClass(void *instance) { free(instance); }

int8_t GetStitcherErrorMessage(void *instance, uint16_t *errorString, int maxLength) { return get_error(errorString, maxLength); }
int8_t GetMetaDataErrorMessage(void *instance, uint16_t *errorString, int maxLength) { return get_error(errorString, maxLength); }

int8_t StitchVideos(void *instance, const char *front, const char *rear, const char *stitched, int width, int height,
                    message_reporter progress, int *errorMessageLength) { return fail(errorMessageLength); }
int8_t StitchVideo(void *instance, const char *video, const char *stitched, int width, int height, int h265Output,
                   message_reporter progress, int *errorMessageLength) { return fail(errorMessageLength); }
int8_t StitchImages(void *instance, const char *dualLensImage, const char *stitched, int width, int height) { return 0; }

int8_t GetGyroDataAndFrameTimestampSizes(void *instance, const char *video, uint32_t *gyroCount, uint32_t *frameCount,
                                         int *errorMessageLength)
{
    *gyroCount = 0;
    *frameCount = 0;
    return fail(errorMessageLength);
}
int8_t RetrieveGyroDataAndFrameTimestamp(void *instance, double *times, double *velocities, double *frameTimes,
                                         uint32_t *gyroCount, uint32_t *frameCount, int *errorMessageLength) { return fail(errorMessageLength); }
int8_t GetGyroDataSize(void *instance, const char *video, uint32_t *gyroCount, int *errorMessageLength)
{
    *gyroCount = 0;
    return fail(errorMessageLength);
}
int8_t RetrieveGyroData(void *instance, double *times, double *velocities, uint32_t *gyroCount, int *errorMessageLength) { return fail(errorMessageLength); }
int8_t GetImageFrameTimeFromMetadata(void *instance, const char *image, double *frameTime, int *errorMessageLength)
{
    *frameTime = 0;
    return fail(errorMessageLength);
}
