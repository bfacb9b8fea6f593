/* Stand-in for the native synthesizer library that MusicPlayer imports: it keeps which notes and
   samples sound and prints what it is asked to play. Built by stubs/Stubs.csproj with gcc. */
#include <stdio.h>
#include <string.h>

#define NOTES 128
#define TRACKS 16
#define SAMPLES 64

static int sounding[TRACKS][NOTES];
static char samples[SAMPLES][512];
static int playing[SAMPLES];

static int valid(int note, int track) { return note >= 0 && note < NOTES && track >= 0 && track < TRACKS; }

void playNote(int noteID, int velocity, int trackID)
{
    if (!valid(noteID, trackID)) return;
    sounding[trackID][noteID] = velocity;
    printf("[synthesizer] note %d on, velocity %d, track %d\n", noteID, velocity, trackID);
    fflush(stdout);
}

void stopNote(int noteID, int velocity, int trackID)
{
    if (!valid(noteID, trackID)) return;
    sounding[trackID][noteID] = 0;
}

void fullStop(void)
{
    memset(sounding, 0, sizeof sounding);
    memset(playing, 0, sizeof playing);
    printf("[synthesizer] all stopped\n");
    fflush(stdout);
}

void loadSample(const char *filePathDat, int sampleId)
{
    if (sampleId < 0 || sampleId >= SAMPLES || filePathDat == NULL) return;
    strncpy(samples[sampleId], filePathDat, sizeof samples[sampleId] - 1);
}

void playSample(int sampleId)
{
    if (sampleId < 0 || sampleId >= SAMPLES) return;
    playing[sampleId] = 1;
    printf("[synthesizer] sample %d played (%s)\n", sampleId, samples[sampleId]);
    fflush(stdout);
}

void stopSample(int sampleId)
{
    if (sampleId >= 0 && sampleId < SAMPLES) playing[sampleId] = 0;
}

/* Notes sounding now on a track, for whoever checks the state. */
int soundingNotes(int trackID)
{
    int n = 0;
    if (trackID < 0 || trackID >= TRACKS) return 0;
    for (int i = 0; i < NOTES; i++) n += sounding[trackID][i] > 0;
    return n;
}
