/*
 * File-type codes grouped by hundreds: 1xx audio, 2xx image, 3xx video and 4xx documents, with
 * xx99 as "other" and thousands as each group's default. Three more video entries follow
 * VIDEO_DEFAULT at 3001–3003, and HBOX is 5000, so dividing a code by 100 does not give its group
 * for these.
 */
namespace TORDABEX.Core
{
    public enum FILE_TYPE
    {
        WAV = 100,
        MP3 = 101,
        WMA = 102,
        AUDIO_OTHER = 199,
        AUDIO_DEFAULT = 1000,
        BMP = 200,
        JPG = 201,
        PNG = 202,
        GIF = 203,
        IMAGE_OTHER = 299,
        IMAGE_DEFAULT = 2000,
        AVI = 300,
        ASF = 301,
        MOV = 302,
        MP4 = 303,
        MPEG = 304,
        WMV = 305,
        VIDEO_OTHER = 399,
        VIDEO_DEFAULT = 3000,
        MKV = 3001,
        Milestone_DB_PIC = 3002,
        Milestone_DB_BLK = 3003,
        TXT = 400,
        XML = 401,
        PDF = 402,
        DOC = 403,
        XLS = 404,
        DOCS_OTHER = 499,
        DOCS_DEFAULT = 4000,
        HBOX = 5000
    }
}
