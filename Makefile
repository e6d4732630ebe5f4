# Builds every part and its stand-ins, runs all tests, and starts each program (README.md).
export MONO_IOMAP := all
OUT := bin/Debug/net48
# The device's screen (stubs/screen): the tests run on a virtual one; the start commands use the
# display there is, or a virtual one.
XVFB := $(CURDIR)/stubs/screen/run --virtual
SCREEN := $(CURDIR)/stubs/screen/run
REG := mono stubs/DeviceRegistry/$(OUT)/DeviceRegistry.exe
# The device's native libraries (stand-ins in stubs/native) are found through LD_LIBRARY_PATH.
NATIVE := stubs/native/lib
export LD_LIBRARY_PATH := $(CURDIR)/$(NATIVE)$(if $(LD_LIBRARY_PATH),:$(LD_LIBRARY_PATH))

.PHONY: test build native device-root tstore tstore-client tstore-client-remove lightweight ringmybell hypertouch weather

test: native
	dotnet build Product.slnx
	$(XVFB) dotnet test Product.slnx --no-build -m:1

build: native
	dotnet build Product.slnx

# stubs/native/NAME.c, with any stubs/native/NAME-*.c beside it, builds the device library NAME as
# lib/libNAME.so. DllImport names are case-sensitive here: "Coredll.dll" finds libCoredll.so.
NATIVE_LIBS := $(sort $(foreach f,$(wildcard stubs/native/*.c),$(firstword $(subst -, ,$(basename $(notdir $(f)))))))
native:
	mkdir -p $(NATIVE)
	$(foreach l,$(NATIVE_LIBS),gcc -shared -fPIC -O2 -Wall -o $(NATIVE)/lib$(l).so $(wildcard stubs/native/$(l).c stubs/native/$(l)-*.c) -lgdiplus -lX11 &&) true
	[ ! -e $(NATIVE)/libcoredll.so ] || ln -sf libcoredll.so $(NATIVE)/libCoredll.so

# The device's \Windows: /Windows, and /windows linked to it (the device's file system ignores case,
# Mono's folder listings do not).
device-root:
	[ -d /Windows ] || mkdir /Windows
	[ -e /windows ] || ln -s /Windows /windows

# T store launcher: starts the installed client, or the device's downloader (stand-in at \windows\MySmart.exe).
tstore: build device-root
	cp stubs/HostProgram/$(OUT)/HostProgram.exe /Windows/MySmart.exe
	$(SCREEN) mono 001_Tstore/src/$(OUT)/Tstore.exe

# Installs the T store client stand-in as the device has it, so that `make tstore` starts it.
tstore-client: build
	mkdir -p "/Program Files/SHOPClient" && cp stubs/HostProgram/$(OUT)/HostProgram.exe "/Program Files/SHOPClient/a000z00040.exe"
	$(REG) set HKLM 'Software\Apps\SKTelecom SHOPClient' InstallDir '\Program Files\SHOPClient'

tstore-client-remove: build
	rm -rf "/Program Files/SHOPClient"
	$(REG) delete HKLM 'Software\Apps\SKTelecom SHOPClient'

# LightWeightComponent's demo form.
lightweight: build
	$(SCREEN) mono 003_LightWeightComponent/src/$(OUT)/LightWeightComponent.exe

# RingMyBell, with the handset's current ringtone (a file that "plays" 3 s) and .mp3 association.
# The device (SKT) stops at the licence check, which the licence stand-in always refuses.
ringmybell: build device-root
	$(REG) set HKCU 'ControlPanel\Sounds\RingTone0' Sound '\windows\Ringtone.wma'
	$(REG) set HKCR .mp3 '' mp3file
	[ -e /Windows/Ringtone.wma ] || head -c 48000 /dev/zero > /Windows/Ringtone.wma
	$(SCREEN) mono 004_RingMyBell/src/$(OUT)/RingMyBell.exe

# HyperTouch. The device's programs that it starts are host program stand-ins in \Windows: the
# phone, call log and messaging programs (with Start Menu shortcuts), the SMS composer, the settings
# programs and the help viewer (Mono opens help with MONO_HELP_VIEWER), with mainhelp.htm in \Windows,
# where the device's viewer finds help files. It runs from \Windows, where
# the device finds a program named without a folder. TODAY=1 starts it as an item of the Today screen.
hypertouch: build device-root
	mkdir -p "/Windows/시작 메뉴/프로그램"
	for n in cprog calllog mmsc mmsdummy setting_wifi setting_bt setting_a ctlpnl wrlsmgr peghelp; do \
	  cp stubs/HostProgram/$(OUT)/HostProgram.exe /Windows/$$n.exe; done
	cp 002_HyperTouch/src/$(OUT)/mainhelp.htm /Windows/
	for p in cprog:전화 calllog:통화기록 mmsc:문자; do \
	  t='"\Windows\'$${p%%:*}'.exe"'; printf '%s#%s' $${#t} "$$t" > "/Windows/시작 메뉴/프로그램/$${p#*:}.lnk"; done
	$(REG) delete HKLM 'Software\Microsoft\Today\Items\HyperTouch'
	$(if $(TODAY),$(REG) set HKLM 'Software\Microsoft\Today\Items\HyperTouch' Enabled int:1 && $(REG) set HKLM 'Software\Microsoft\Today\Items\HyperTouch' NativeHandle int:1)
	cd /Windows && MONO_HELP_VIEWER=/Windows/peghelp.exe $(SCREEN) mono $(CURDIR)/002_HyperTouch/src/$(OUT)/HyperTouch.exe

# Weather viewer, with the weather and icon server stand-in on 127.0.0.1:$(WEATHER_PORT) as its
# HTTP proxy while it runs.
WEATHER_PORT ?= 8079
weather: build
	mono stubs/WeatherServer/$(OUT)/WeatherServer.exe $(WEATHER_PORT) & server=$$!; \
	http_proxy=http://127.0.0.1:$(WEATHER_PORT) $(SCREEN) mono 005_Weather/src/$(OUT)/Weather.exe; \
	kill $$server
