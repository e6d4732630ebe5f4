# Builds every part and its stand-ins, runs all tests, and starts each program (README.md).
export MONO_IOMAP := all
OUT := bin/Debug/net48
XVFB := xvfb-run -a -s "-screen 0 480x800x24"
# The start commands use the display there is, or a virtual one the size of the device's screen.
SCREEN := $(if $(DISPLAY),,$(XVFB))
REG := mono stubs/DeviceRegistry/$(OUT)/DeviceRegistry.exe
# The device's native libraries (stand-ins in stubs/native) are found through LD_LIBRARY_PATH.
NATIVE := stubs/native/lib
export LD_LIBRARY_PATH := $(CURDIR)/$(NATIVE)$(if $(LD_LIBRARY_PATH),:$(LD_LIBRARY_PATH))

.PHONY: test build native tstore tstore-client tstore-client-remove lightweight

test: native
	dotnet build Product.slnx
	$(XVFB) dotnet test Product.slnx --no-build

build: native
	dotnet build Product.slnx

native: $(NATIVE)/libole32.so

$(NATIVE)/lib%.so: stubs/native/%.c
	mkdir -p $(NATIVE)
	gcc -shared -fPIC -O2 -o $@ $< -lgdiplus

# T store launcher: starts the installed client, or the device's downloader (stand-in at \windows\MySmart.exe).
tstore: build
	mkdir -p /windows && cp stubs/HostProgram/$(OUT)/HostProgram.exe /windows/MySmart.exe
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
