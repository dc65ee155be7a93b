#!/usr/bin/env python3
"""Stand-in for the desktop application's part: writes the parameter file that the
utilities read (GParamFile.LoadFromFile) from NAME=VALUE pairs, NAME being a GParamFile
name without GG_PARAM_.

    python3 stubs/paramfile.py PARAMFILE EMAIL=me@example.com PASSWORD=secret MODE=1 ...

Layout: int32 count, then per parameter int32 id, int32 size and the value as
CsBinFile.WriteString writes it (int32 byte length, then the bytes).
"""
import struct
import sys

NAMES = ("EMAIL PASSWORD OUPTUTFILE OUTPUTPATH APPURL MODE TARGETCALNAME TARGETCALURI "
         "CALDEFFILE ERRORFILE STATUSFILE CALSTART CALEND DEBUGPATH DEBUGFILE DEBUGLEVEL "
         "DEBUGENABLE").split()
IDS = {name: 1000 + index for index, name in enumerate(NAMES)}

pairs = [arg.split("=", 1) for arg in sys.argv[2:]]
with open(sys.argv[1], "wb") as out:
    out.write(struct.pack("<i", len(pairs)))
    for name, value in pairs:
        data = value.encode("utf-8")
        out.write(struct.pack("<iii", IDS[name], 4 + len(data), len(data)) + data)
