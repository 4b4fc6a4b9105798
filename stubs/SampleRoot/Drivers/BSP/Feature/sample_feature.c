/* Sample firmware root (stand-in): a feature source that already defines one stub function. */
#include <stdint.h>

void sampleVolume_cbsetstubfn(uint32_t value)
{
    (void)value;
}
