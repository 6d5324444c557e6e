/* Stand-in for libAudioAnalyze: keeps the microphone noise gate (dB) that the audio engine stand-in applies. */
static float g_filterDB = -48;
void setFilterDB(float db) { g_filterDB = db; }
float getFilterDB(void) { return g_filterDB; }
