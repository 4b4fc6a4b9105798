// Sample firmware root (stand-in): a GUI screen that registers its application and parameters.
#include <gui/settings_screen/SettingsView.hpp>

REGISTER_APPLICATION(
    settingsApp,
    "Settings");

REGISTER_DESC_NUM(dispToutDescr,
    0,
    60,
    true,
    false,
    "Display timeout",
    NVAL(0x00, Never),
    NVAL(0x1E, Short),
    NVAL(0x3C, Long));

REGISTER_DESC_NUM(sampleVolumeDescr,
    0,
    10,
    false,
    true,
    "Volume level",
    NVAL(0x00, Off),
    NVAL(0x05, Mid),
    NVAL(0x0A, Max));

REGISTER_PARAMETER(
    gblDispTout,
    "Display Timeout",
    "Timeout",
    "Settings",
    PARAM_TYPE_NUMERIC,
    0x860,
    1,
    false,
    dispToutDescr,
    0x1E,
    1,
    dispToutSet,
    dispToutGet);

REGISTER_PARAMETER(
    sampleVolume,
    "Volume",
    "Vol",
    "Settings",
    PARAM_TYPE_NUMERIC,
    0,
    1,
    false,
    sampleVolumeDescr,
    0x05,
    2,
    sampleVolumeSet,
    sampleVolumeGet);
