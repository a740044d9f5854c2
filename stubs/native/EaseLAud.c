/*
 * Stands in for the native measurement-file library that AudioFileIo imports as "EaseLAud.dll" (outside code that
 * can't be had). It exports only the 17 functions AudioFileIo declares, with the same signatures and struct layouts
 * (AudioFileIo.NativeAudioLibrary). Built by stubs/Stubs.csproj with the machine's C compiler as libEaseLAud.so, which
 * Mono finds beside the assembly from the import name.
 *
 * Formats done here: uncompressed WAV (type 9) read and write: PCM 8/16/24/32 bit and IEEE float 32/64 bit in,
 * PCM 16/24 bit or float 32 bit out; and the plain-text frequency columns "frequency  dB  [phase in degrees]" used
 * by the LMS (19) and CLIO (24) frequency text files, read and write. Every other type answers ERR_FORMAT, whose
 * description AudioFileIo shows.
 *
 * Initialisation exchange, as AudioFileIo defines it: Aud_InitDll(0) hands out a challenge; the caller must answer
 * with challenge ^ CALLER_KEY (answered 0, anything else refused); after that Aud_InitDll(s) proves the library to
 * the caller by answering s ^ LIBRARY_KEY. Until the caller has answered correctly every file function refuses.
 */
#include <locale.h>
#include <math.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

#ifndef M_PI
#define M_PI 3.14159265358979323846
#endif

#define CALLER_KEY 1114983470
#define LIBRARY_KEY 1826820242

#define TYPE_WAV 9
#define TYPE_LMS_FREQUENCY 19
#define TYPE_CLIO_FREQUENCY 24

#define DATA_REAL 256
#define DATA_POLAR 65536
#define DATA_COMPLEX 524288

#define CODE_PRESSURE 1
#define CODE_ANGLE 10
#define CODE_MAGNITUDE_DB 16

enum
{
    ERR_OK = 0,
    ERR_NOT_INITIALIZED,
    ERR_INIT_ANSWER,
    ERR_OPEN,
    ERR_FORMAT,
    ERR_BAD_FILE,
    ERR_NO_DATA,
    ERR_NOT_OPEN,
    ERR_INDEX,
    ERR_MEMORY,
    ERR_WRITE,
    ERR_PROPERTIES,
    ERR_SAMPLE_FORMAT,
    ERR_SPACING,
    ERR_COUNT
};

static const char *const error_texts[ERR_COUNT] = {
    "No error.",
    "The library has not been initialised by its caller.",
    "Wrong answer to the library's initialisation challenge.",
    "The file could not be opened.",
    "This file format is not supported by this library.",
    "The file content does not match its format.",
    "The file holds no data.",
    "No file is open.",
    "No such data set or channel.",
    "Out of memory.",
    "The file could not be written.",
    "The data properties are not supported by this file format.",
    "The sample format of the WAV file is not supported.",
    "The frequency points are neither linearly nor logarithmically spaced.",
};

/* Layouts of AudioFileIo.NativeAudioLibrary's structs (sequential, natural alignment). */
typedef struct
{
    int32_t SampleCount;
    int32_t Length;
    double Increment;
    double Offset;
    int32_t DataType;
    int32_t SampleSize;
    int32_t PrimaryCode;
    int32_t SecondaryCode;
    double RangeStart;
    double RangeEnd;
    int16_t RangeFlag;
    int16_t Option;
    int32_t Flags;
    int32_t reserved[32];
} FileProperties;

typedef struct
{
    int32_t Version;
    int32_t Kind;
    int32_t Count;
    int32_t Rate;
    double Scale;
    int16_t Option1;
    int16_t Option2;
    int16_t Option3;
    int16_t Option4;
    int16_t HasImaginary;
    int16_t Option5;
    int16_t Option6;
    int16_t Option7;
    int32_t reserved[32];
} FileDetails;

typedef struct
{
    double Gain;
    int32_t Delay;
    uint32_t Flags1;
    uint32_t Flags2;
    int32_t Kind;
    double Frequency;
    int32_t Option1;
    int32_t Option2;
    double Level;
    double Span, Lower, Upper, Minimum, Maximum, Mean, Deviation, Sum, Start, Stop, Step, Limit, Threshold, Weight,
        Ratio, PhaseValue, Amplitude;
    int32_t Index1;
    int32_t Index2;
    double Factor1, Factor2, Factor3, Factor4;
    uint32_t Code1;
    uint32_t Code2;
    int16_t Marker1, Marker2, Marker3, Marker4;
    double Start2;
    double Stop2;
    int32_t Index3;
    int64_t Count2;
    double Energy;
    double Power;
    float Scale1, Scale2, Scale3, Scale4, Scale5, Scale6;
    double Duration;
    int32_t reserved[62];
} ChannelProperties;

_Static_assert(sizeof(FileProperties) == 192, "FileProperties layout");
_Static_assert(offsetof(FileProperties, RangeFlag) == 56, "FileProperties layout");
_Static_assert(sizeof(FileDetails) == 168, "FileDetails layout");
_Static_assert(offsetof(FileDetails, HasImaginary) == 32, "FileDetails layout");
_Static_assert(sizeof(ChannelProperties) == 568, "ChannelProperties layout");
_Static_assert(offsetof(ChannelProperties, Level) == 40, "ChannelProperties layout");

/* Initialisation exchange. */
enum { INIT_NONE, INIT_CHALLENGED, INIT_DONE };
static int init_state = INIT_NONE;
static int32_t init_challenge;

/* The file open for reading: count values per channel, channel after channel. */
static struct
{
    int open;
    int channels;
    int32_t count;
    double *values;
    FileProperties properties;
    FileDetails details;
} get_file;

/* The file open for writing. */
static struct
{
    int open;
    int type;
    char *path;
    int channels;
    int has_properties;
    FileProperties properties;
    FileDetails details;
    double **values;
} put_file;

EXPORT int Aud_InitDll(int s)
{
    if (s == 0)
    {
        uint32_t seed = (uint32_t)time(NULL) ^ ((uint32_t)getpid() << 16) ^ (uint32_t)clock();
        seed = seed * 1103515245u + 12345u;
        init_challenge = (int32_t)seed;
        if (init_challenge == CALLER_KEY)
            init_challenge ^= 1;
        init_state = INIT_CHALLENGED;
        return init_challenge;
    }
    if (init_state == INIT_CHALLENGED)
    {
        if (s == (init_challenge ^ CALLER_KEY))
        {
            init_state = INIT_DONE;
            return 0;
        }
        init_state = INIT_NONE;
        return ERR_INIT_ANSWER;
    }
    if (init_state == INIT_DONE)
        return s ^ LIBRARY_KEY;
    return ERR_NOT_INITIALIZED;
}

EXPORT float Aud_GetInterfaceVersion(void)
{
    return 3.001f;
}

EXPORT float Aud_GetDllVersion(void)
{
    return 1.0f;
}

/* Writes the text into the caller's UTF-16 buffer without a terminator (the caller trims the blanks after it). */
EXPORT int Aud_GetErrDescription(int errorNr, int *numChar, uint16_t *errDescription)
{
    if (errorNr < 0 || errorNr >= ERR_COUNT || numChar == NULL || errDescription == NULL)
        return 1;
    const char *text = error_texts[errorNr];
    int length = (int)strlen(text);
    if (length > *numChar)
        length = *numChar;
    for (int i = 0; i < length; i++)
        errDescription[i] = (uint16_t)(unsigned char)text[i];
    *numChar = length;
    return 0;
}

/* UTF-16 file name to UTF-8. */
static char *utf8_path(const uint16_t *name)
{
    size_t units = 0;
    while (name[units] != 0)
        units++;
    char *path = malloc(units * 3 + 1);
    if (path == NULL)
        return NULL;
    char *out = path;
    for (size_t i = 0; i < units; i++)
    {
        uint32_t c = name[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < units && name[i + 1] >= 0xDC00 && name[i + 1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (name[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80)
            *out++ = (char)c;
        else if (c < 0x800)
        {
            *out++ = (char)(0xC0 | (c >> 6));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *out++ = (char)(0xE0 | (c >> 12));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *out++ = (char)(0xF0 | (c >> 18));
            *out++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *out = '\0';
    return path;
}

static int read_whole_file(const char *path, unsigned char **data, size_t *size)
{
    FILE *file = fopen(path, "rb");
    if (file == NULL)
        return ERR_OPEN;
    int error = ERR_OK;
    long length = -1;
    if (fseek(file, 0, SEEK_END) == 0)
        length = ftell(file);
    if (length < 0 || fseek(file, 0, SEEK_SET) != 0)
        error = ERR_OPEN;
    else if ((*data = malloc((size_t)length + 1)) == NULL)
        error = ERR_MEMORY;
    else if (fread(*data, 1, (size_t)length, file) != (size_t)length)
    {
        free(*data);
        error = ERR_OPEN;
    }
    fclose(file);
    if (error == ERR_OK)
    {
        (*data)[length] = '\0';
        *size = (size_t)length;
    }
    return error;
}

static uint32_t le16(const unsigned char *p)
{
    return (uint32_t)p[0] | ((uint32_t)p[1] << 8);
}

static uint32_t le32(const unsigned char *p)
{
    return le16(p) | (le16(p + 2) << 16);
}

static void close_get_file(void)
{
    free(get_file.values);
    memset(&get_file, 0, sizeof get_file);
}

static int allocate_values(int channels, int32_t count)
{
    get_file.values = malloc((size_t)channels * (size_t)count * sizeof(double));
    if (get_file.values == NULL)
        return ERR_MEMORY;
    get_file.channels = channels;
    get_file.count = count;
    return ERR_OK;
}

/* RIFF/WAVE with a fmt and a data chunk; WAVE_FORMAT_EXTENSIBLE is read through its sub-format. */
static int decode_wav(const unsigned char *data, size_t size)
{
    if (size < 12 || memcmp(data, "RIFF", 4) != 0 || memcmp(data + 8, "WAVE", 4) != 0)
        return ERR_BAD_FILE;
    const unsigned char *format = NULL;
    size_t format_size = 0;
    const unsigned char *samples = NULL;
    size_t samples_size = 0;
    size_t position = 12;
    while (position + 8 <= size)
    {
        size_t chunk_size = le32(data + position + 4);
        size_t available = size - position - 8;
        if (memcmp(data + position, "fmt ", 4) == 0 && chunk_size >= 16 && chunk_size <= available)
        {
            format = data + position + 8;
            format_size = chunk_size;
        }
        else if (memcmp(data + position, "data", 4) == 0)
        {
            samples = data + position + 8;
            samples_size = chunk_size < available ? chunk_size : available;
        }
        if (chunk_size > available)
            break;
        position += 8 + chunk_size + (chunk_size & 1);
    }
    if (format == NULL || samples == NULL)
        return ERR_BAD_FILE;
    uint32_t tag = le16(format);
    int channels = (int)le16(format + 2);
    uint32_t rate = le32(format + 4);
    uint32_t block_align = le16(format + 12);
    int bits = (int)le16(format + 14);
    if (tag == 0xFFFE && format_size >= 40)
        tag = le16(format + 24);
    int bytes = bits / 8;
    int is_pcm = tag == 1 && bits % 8 == 0 && bytes >= 1 && bytes <= 4;
    int is_float = tag == 3 && (bits == 32 || bits == 64);
    if (!is_pcm && !is_float)
        return ERR_SAMPLE_FORMAT;
    if (channels < 1 || rate == 0 || block_align < (uint32_t)(channels * bytes))
        return ERR_BAD_FILE;
    size_t frames = samples_size / block_align;
    if (frames == 0)
        return ERR_NO_DATA;
    if (frames > INT32_MAX)
        return ERR_BAD_FILE;
    int error = allocate_values(channels, (int32_t)frames);
    if (error != ERR_OK)
        return error;
    for (size_t frame = 0; frame < frames; frame++)
    {
        for (int channel = 0; channel < channels; channel++)
        {
            const unsigned char *p = samples + frame * block_align + (size_t)channel * (size_t)bytes;
            double value;
            if (is_float && bits == 32)
            {
                float f;
                uint32_t u = le32(p);
                memcpy(&f, &u, 4);
                value = f;
            }
            else if (is_float)
            {
                uint64_t u = (uint64_t)le32(p) | ((uint64_t)le32(p + 4) << 32);
                memcpy(&value, &u, 8);
            }
            else if (bytes == 1)
                value = ((int)p[0] - 128) / 128.0;
            else
            {
                uint32_t u = 0;
                for (int b = 0; b < bytes; b++)
                    u |= (uint32_t)p[b] << (8 * (4 - bytes + b));
                value = (int32_t)u / 2147483648.0;
            }
            get_file.values[(size_t)channel * frames + frame] = value;
        }
    }
    FileProperties *properties = &get_file.properties;
    properties->SampleCount = (int32_t)frames;
    properties->Length = (int32_t)frames;
    properties->Increment = rate;
    properties->DataType = DATA_REAL;
    properties->SampleSize = bits;
    properties->PrimaryCode = CODE_PRESSURE;
    properties->SecondaryCode = CODE_PRESSURE;
    properties->RangeEnd = (double)frames / rate;
    return ERR_OK;
}

/* Lines of "frequency dB [phase in degrees]"; lines that don't start with a number are headers or comments. The
   data is handed on as dB and phase blocks (phase 0 without a phase column). Points from 0 Hz on a linear grid are
   linear data over 0 .. Increment / 2, points on a geometric grid are log-spaced data from RangeStart to RangeEnd
   (each point within a tenth of a step of its grid place, so rounded frequencies are taken). */
static int decode_frequency_text(char *text)
{
    size_t capacity = 256;
    int32_t count = 0;
    int has_phase = -1;
    double *rows = malloc(capacity * 3 * sizeof(double));
    if (rows == NULL)
        return ERR_MEMORY;
    int error = ERR_OK;
    for (char *line = strtok(text, "\r\n"); line != NULL && error == ERR_OK; line = strtok(NULL, "\r\n"))
    {
        double row[3];
        int columns = 0;
        char *p = line;
        while (columns < 3)
        {
            while (*p == ' ' || *p == '\t' || *p == ',' || *p == ';')
                p++;
            char *end;
            double value = strtod(p, &end);
            if (end == p)
                break;
            row[columns++] = value;
            p = end;
        }
        if (columns == 0)
            continue;
        if (columns == 1 || (has_phase >= 0 && has_phase != (columns == 3)))
            error = ERR_BAD_FILE;
        else if ((size_t)count == capacity)
        {
            double *larger = realloc(rows, capacity * 2 * 3 * sizeof(double));
            if (larger == NULL)
                error = ERR_MEMORY;
            else
            {
                rows = larger;
                capacity *= 2;
            }
        }
        if (error != ERR_OK)
            break;
        has_phase = columns == 3;
        memcpy(rows + (size_t)count * 3, row, sizeof row);
        count++;
    }
    if (error == ERR_OK && count < 2)
        error = ERR_NO_DATA;
    FileProperties *properties = &get_file.properties;
    if (error == ERR_OK)
    {
        double first = rows[0], last = rows[(size_t)(count - 1) * 3];
        int linear = first == 0.0 && last > 0.0;
        int logarithmic = first > 0.0 && last > first;
        for (int32_t i = 1; i < count; i++)
        {
            double x = rows[(size_t)i * 3];
            if (!(fabs(x - last * i / (count - 1)) <= 0.1 * last / (count - 1)))
                linear = 0;
            double log_step = log(last / first) / (count - 1);
            if (!logarithmic || !(fabs(log(x / first) - log_step * i) <= 0.1 * log_step))
                logarithmic = 0;
        }
        if (linear)
            properties->Increment = 2.0 * last;
        else if (logarithmic)
        {
            properties->RangeFlag = 1;
            properties->RangeStart = first;
            properties->RangeEnd = last;
        }
        else
            error = ERR_SPACING;
    }
    if (error == ERR_OK)
        error = allocate_values(1, count * 2);
    if (error == ERR_OK)
    {
        for (int32_t i = 0; i < count; i++)
        {
            get_file.values[i] = rows[(size_t)i * 3 + 1];
            get_file.values[count + i] = has_phase ? rows[(size_t)i * 3 + 2] : 0.0;
        }
        properties->SampleCount = get_file.count;
        properties->Length = count;
        properties->DataType = DATA_POLAR;
        properties->SampleSize = 64;
        properties->PrimaryCode = CODE_MAGNITUDE_DB;
        properties->SecondaryCode = CODE_ANGLE;
        get_file.details.HasImaginary = 1;
    }
    free(rows);
    return error;
}

EXPORT int Aud_OpenGetFile(const uint16_t *fileName, int fileType, int fileFlags)
{
    (void)fileFlags;
    if (init_state != INIT_DONE)
        return ERR_NOT_INITIALIZED;
    close_get_file();
    if (fileType != TYPE_WAV && fileType != TYPE_LMS_FREQUENCY && fileType != TYPE_CLIO_FREQUENCY)
        return ERR_FORMAT;
    if (fileName == NULL)
        return ERR_OPEN;
    char *path = utf8_path(fileName);
    if (path == NULL)
        return ERR_MEMORY;
    unsigned char *data;
    size_t size;
    int error = read_whole_file(path, &data, &size);
    free(path);
    if (error != ERR_OK)
        return error;
    get_file.details.Scale = 1.0;
    if (fileType == TYPE_WAV)
        error = decode_wav(data, size);
    else
    {
        locale_t numbers = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
        locale_t previous = uselocale(numbers);
        error = decode_frequency_text((char *)data);
        uselocale(previous);
        freelocale(numbers);
    }
    free(data);
    if (error != ERR_OK)
    {
        close_get_file();
        return error;
    }
    get_file.open = 1;
    return ERR_OK;
}

EXPORT int Aud_CloseGetFile(void)
{
    if (!get_file.open)
        return ERR_NOT_OPEN;
    close_get_file();
    return ERR_OK;
}

EXPORT int Aud_GetNumberOfFiles(int *numFiles)
{
    if (!get_file.open)
        return ERR_NOT_OPEN;
    *numFiles = 1;
    return ERR_OK;
}

EXPORT int Aud_GetNumberOfChannels(int fileNr, int *numChannels)
{
    if (!get_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0)
        return ERR_INDEX;
    *numChannels = get_file.channels;
    return ERR_OK;
}

EXPORT int Aud_GetFileProperties(int fileNr, FileProperties *properties, FileDetails *details)
{
    if (!get_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0)
        return ERR_INDEX;
    *properties = get_file.properties;
    *details = get_file.details;
    return ERR_OK;
}

EXPORT int Aud_GetChannelProperties(int fileNr, int channelNr, ChannelProperties *properties)
{
    if (!get_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0 || channelNr < 0 || channelNr >= get_file.channels)
        return ERR_INDEX;
    memset(properties, 0, sizeof *properties);
    properties->Gain = 1.0;
    properties->Level = 1.0;
    return ERR_OK;
}

EXPORT int Aud_GetChannelDataDoubles(int fileNr, int channelNr, double *data)
{
    if (!get_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0 || channelNr < 0 || channelNr >= get_file.channels)
        return ERR_INDEX;
    memcpy(data, get_file.values + (size_t)channelNr * get_file.count, (size_t)get_file.count * sizeof(double));
    return ERR_OK;
}

static void close_put_file(void)
{
    if (put_file.values != NULL)
        for (int i = 0; i < put_file.channels; i++)
            free(put_file.values[i]);
    free(put_file.values);
    free(put_file.path);
    memset(&put_file, 0, sizeof put_file);
}

EXPORT int Aud_OpenPutFile(const uint16_t *fileName, int fileType, int fileFlags)
{
    (void)fileFlags;
    if (init_state != INIT_DONE)
        return ERR_NOT_INITIALIZED;
    close_put_file();
    if (fileType != TYPE_WAV && fileType != TYPE_LMS_FREQUENCY && fileType != TYPE_CLIO_FREQUENCY)
        return ERR_FORMAT;
    if (fileName == NULL)
        return ERR_OPEN;
    put_file.path = utf8_path(fileName);
    if (put_file.path == NULL)
        return ERR_MEMORY;
    put_file.type = fileType;
    put_file.open = 1;
    return ERR_OK;
}

EXPORT int Aud_PutNumberOfChannels(int fileNr, int numChannels)
{
    if (!put_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0 || numChannels < 1 || put_file.values != NULL)
        return ERR_INDEX;
    if (put_file.type != TYPE_WAV && numChannels != 1)
        return ERR_PROPERTIES;
    put_file.values = calloc((size_t)numChannels, sizeof(double *));
    if (put_file.values == NULL)
        return ERR_MEMORY;
    put_file.channels = numChannels;
    return ERR_OK;
}

EXPORT int Aud_PutFileProperties(int fileNr, const FileProperties *properties, const FileDetails *details)
{
    if (!put_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0)
        return ERR_INDEX;
    int points = properties->SampleCount / (details->HasImaginary ? 2 : 1);
    if (points < 1 || (details->HasImaginary && properties->SampleCount % 2 != 0))
        return ERR_PROPERTIES;
    if (put_file.type == TYPE_WAV
        && (properties->DataType != DATA_REAL || details->HasImaginary || !(properties->Increment >= 1.0)
            || properties->Increment > 4294967295.0))
        return ERR_PROPERTIES;
    if (put_file.type != TYPE_WAV
        && ((properties->DataType != DATA_REAL && properties->DataType != DATA_COMPLEX)
            || (properties->DataType == DATA_COMPLEX) != (details->HasImaginary != 0) || points < 2
            || (properties->RangeFlag == 0 ? !(properties->Increment > 0.0)
                                           : !(properties->RangeStart > 0.0 && properties->RangeEnd > properties->RangeStart))))
        return ERR_PROPERTIES;
    put_file.properties = *properties;
    put_file.details = *details;
    put_file.has_properties = 1;
    return ERR_OK;
}

EXPORT int Aud_PutChannelProperties(int fileNr, int channelNr, const ChannelProperties *properties)
{
    (void)properties;
    if (!put_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0 || channelNr < 0 || channelNr >= put_file.channels)
        return ERR_INDEX;
    return ERR_OK;
}

/* The data is copied now: the caller's array is pinned only during this call. */
EXPORT int Aud_PutChannelDataDoubles(int fileNr, int channelNr, const double *data)
{
    if (!put_file.open)
        return ERR_NOT_OPEN;
    if (fileNr != 0 || channelNr < 0 || channelNr >= put_file.channels)
        return ERR_INDEX;
    if (!put_file.has_properties)
        return ERR_PROPERTIES;
    size_t size = (size_t)put_file.properties.SampleCount * sizeof(double);
    double *copy = malloc(size);
    if (copy == NULL)
        return ERR_MEMORY;
    memcpy(copy, data, size);
    free(put_file.values[channelNr]);
    put_file.values[channelNr] = copy;
    return ERR_OK;
}

static void put16(unsigned char *p, uint32_t v)
{
    p[0] = (unsigned char)v;
    p[1] = (unsigned char)(v >> 8);
}

static void put32(unsigned char *p, uint32_t v)
{
    put16(p, v & 0xFFFF);
    put16(p + 2, v >> 16);
}

/* PCM with SampleSize 16 or 24 bits (clipped to full scale), IEEE float 32 bit otherwise. */
static int write_wav(FILE *file)
{
    const FileProperties *properties = &put_file.properties;
    int bits = properties->SampleSize == 16 || properties->SampleSize == 24 ? properties->SampleSize : 32;
    int is_float = bits == 32;
    uint32_t channels = (uint32_t)put_file.channels;
    uint32_t rate = (uint32_t)lround(properties->Increment);
    uint32_t frames = (uint32_t)properties->SampleCount;
    uint32_t block_align = channels * (uint32_t)(bits / 8);
    uint64_t data_size = (uint64_t)frames * block_align;
    if (data_size > 0xFFFFFF00u - 36)
        return ERR_PROPERTIES;
    unsigned char header[44];
    memcpy(header, "RIFF", 4);
    put32(header + 4, (uint32_t)(36 + data_size + (data_size & 1)));
    memcpy(header + 8, "WAVEfmt ", 8);
    put32(header + 16, 16);
    put16(header + 20, is_float ? 3 : 1);
    put16(header + 22, channels);
    put32(header + 24, rate);
    put32(header + 28, rate * block_align);
    put16(header + 32, block_align);
    put16(header + 34, (uint32_t)bits);
    memcpy(header + 36, "data", 4);
    put32(header + 40, (uint32_t)data_size);
    if (fwrite(header, 1, sizeof header, file) != sizeof header)
        return ERR_WRITE;
    unsigned char sample[4];
    for (uint32_t frame = 0; frame < frames; frame++)
    {
        for (uint32_t channel = 0; channel < channels; channel++)
        {
            double value = put_file.values[channel][frame];
            if (is_float)
            {
                float f = (float)value;
                uint32_t u;
                memcpy(&u, &f, 4);
                put32(sample, u);
            }
            else
            {
                double full_scale = bits == 16 ? 32768.0 : 8388608.0;
                double scaled = round(value * full_scale);
                if (scaled > full_scale - 1)
                    scaled = full_scale - 1;
                if (scaled < -full_scale)
                    scaled = -full_scale;
                uint32_t u = (uint32_t)(int32_t)scaled;
                for (int b = 0; b < bits / 8; b++)
                    sample[b] = (unsigned char)(u >> (8 * b));
            }
            if (fwrite(sample, 1, (size_t)(bits / 8), file) != (size_t)(bits / 8))
                return ERR_WRITE;
        }
    }
    if ((data_size & 1) && fputc(0, file) == EOF)
        return ERR_WRITE;
    return ERR_OK;
}

/* Complex data becomes dB and phase in degrees, real data dB alone; linear points run over 0 .. Increment / 2. */
static int write_frequency_text(FILE *file)
{
    const FileProperties *properties = &put_file.properties;
    int complex_data = put_file.details.HasImaginary != 0;
    int32_t points = properties->SampleCount / (complex_data ? 2 : 1);
    const double *values = put_file.values[0];
    if (fprintf(file, complex_data ? "Freq [Hz]\tMagnitude [dB]\tPhase [Deg]\n" : "Freq [Hz]\tMagnitude [dB]\n") < 0)
        return ERR_WRITE;
    for (int32_t i = 0; i < points; i++)
    {
        double x = properties->RangeFlag == 0
            ? properties->Increment / 2.0 * i / (points - 1)
            : properties->RangeStart * pow(properties->RangeEnd / properties->RangeStart, (double)i / (points - 1));
        int written;
        if (complex_data)
            written = fprintf(file, "%.17g\t%.17g\t%.17g\n", x, 20.0 * log10(hypot(values[i], values[points + i])),
                atan2(values[points + i], values[i]) * 180.0 / M_PI);
        else
            written = fprintf(file, "%.17g\t%.17g\n", x, 20.0 * log10(fabs(values[i])));
        if (written < 0)
            return ERR_WRITE;
    }
    return ERR_OK;
}

EXPORT int Aud_ClosePutFile(void)
{
    if (!put_file.open)
        return ERR_NOT_OPEN;
    int error = put_file.has_properties ? ERR_OK : ERR_PROPERTIES;
    for (int i = 0; error == ERR_OK && i < put_file.channels; i++)
        if (put_file.values[i] == NULL)
            error = ERR_NO_DATA;
    if (error == ERR_OK && put_file.channels == 0)
        error = ERR_NO_DATA;
    FILE *file = NULL;
    if (error == ERR_OK && (file = fopen(put_file.path, put_file.type == TYPE_WAV ? "wb" : "w")) == NULL)
        error = ERR_OPEN;
    if (error == ERR_OK && put_file.type == TYPE_WAV)
        error = write_wav(file);
    else if (error == ERR_OK)
    {
        locale_t numbers = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
        locale_t previous = uselocale(numbers);
        error = write_frequency_text(file);
        uselocale(previous);
        freelocale(numbers);
    }
    if (file != NULL && fclose(file) != 0 && error == ERR_OK)
        error = ERR_WRITE;
    close_put_file();
    return error;
}
