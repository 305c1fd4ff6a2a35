/*
 * Stand-in for the device library pde_cam_mgr (pde_cam_mgr.dll on the remote host):
 * a simulated PCIe system held in memory.  Built as libpde_cam_mgr.so, which Mono
 * loads for [DllImport("pde_cam_mgr.dll")] in TorraZo/src/PdeRemCmnApi.cs.  It
 * exports every function imported there, with the struct layouts of
 * TorraZo/src/PdeRemLib.cs (a C# bool is a 4-byte int).  All state lives for the
 * life of the process: what a write changes, the next read returns.
 *
 * Simulated system (vendor 0x10B5; one PCI function per switch port), one tree:
 *   handle 0  PEX 8532 rev BC, Vega family (fixed-address EEPROM, CRC), upstream port 0
 *             (x8) at bus 0 slot 0, BAR0 0xFE800000, buses 1-8 below it; downstream
 *             ports 1 (x4), 2 (x2), 3 (x2) at bus 1 slots 1, 2, 3 (handles 2, 3, 4;
 *             secondary buses 2, 7, 8; port 1's range 2-6 holds the PEX 8624).
 *   handle 1  PEX 8624 rev BB, Deneb family (served by PdeAltairRemDevice: variable-
 *             address EEPROM, no CRC), upstream port 0 (x4) at bus 2 slot 0, behind
 *             the 8532's port 1, BAR0 0xFE600000; downstream ports 1, 5, 6 (x4 each)
 *             at bus 3 slots 1, 5, 6 (handles 5, 6, 7; secondary buses 4, 5, 6).  It
 *             also answers on I2C port 0, slave 0x38.
 *   Config space: 4 KB per port function: type 1 header, power management at 0x40,
 *             MSI at 0x48, PCI Express at 0x68, AER at 0x100, serial number at 0x138.
 *   Memory-mapped registers (BAR0, 128 KB, any handle of the chip): block p at
 *             p * 0x1000 is the config space of port p (one store for both paths);
 *             blocks of absent ports are plain memory reading 0xFFFFFFFF until written.
 *             Offset 0xBFC of a block is the AHB command register (bit 23 = write,
 *             bits 22:8 select the AHB register, bits 7:0 the data read back); each
 *             station (32 KB of BAR0: blocks 0-7, 8-15, ...) has its own AHB space.
 *   AHB space of a station, register = quad 22:21 | module 20:17 | register 16:8:
 *             module 0 is CMU0, modules 1-4 lanes 0-3 of the quad; per lane (lane n
 *             of the chip = 16 * station + 4 * quad + lane) the Rx EQ status at 0x60
 *             (CTLE peaking), 0x61, 0x62 (DFE taps 1, 2), the Tx EQ data at 0x70, 0x71,
 *             0x72 (pre-, main and post-cursor) and the eye opening at phase steps
 *             0-31 at 0x80-0x9F (build_ahb; PecRxEqStatusForm, PecTxEqDataForm and
 *             the SerDes eye pattern screens of 001 read them).
 *   Probe mode (PEX 8624 port 0): 0x3E0 probe mode control, 0x3E4 probe output
 *             select (the fields of data/PdeDataGen's Db/pde_probe_mode_cfg.db and
 *             Db/pde_den_probe_cfg.db).
 *   Port configuration (the lane status of 001, PecQueryLaneStatusFactory):
 *             PEX 8532 0x224 (station 0) = 0x8422: ports 0, 1, 2, 3 at x8, x4, x2,
 *             x2; 0x8224 (station 1, no ports) lies in an absent port's block and
 *             reads 0xFFFFFFFF, which that code takes as no station.  PEX 8624 0x574
 *             = 0: bits 1:0 and 3:2 (stations 0 and 1) 00, two x4 ports each (ports
 *             0, 1 and 5, 6).
 *   Lane status (PEX 8532 0x1F4, the register address of its LaneStatusProperties
 *             in data/PdeDataGen's db/pde_info.db): a bit per lane, set while the lane
 *             is up; lanes 0-7 (port 0) at bits 0-7, lanes 8-15 (ports 1, 2, 3) at
 *             bits 16-23, as PdeVegaLaneStatusFactory reads them.
 *   EEPROM:   1024 DWORDs per chip, by DWORD index.  PEX 8532 (fixed addresses): DWORD
 *             0x40 * k + n holds register 4n of port k, the CRC DWORD is at 0x100.
 *             PEX 8624: DWORD 0 = 0x5A | byte count << 16, then [addr16, val32] pairs
 *             (Slot Capabilities of the downstream ports and Device Capabilities of
 *             port 0, loaded into the registers at start); the rest reads 0xFFFFFFFF.
 */
#include <stddef.h>
#include <stdint.h>
#include <string.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))

/* RETURN_CODE, PDE_EEPROM_STATUS and PORT_TYPE values of PdeRemLib.cs */
enum { RC_SUCCESS = 0, RC_DEVICE_NOT_FOUND = 1, RC_BAD_PARAMETER = 2, RC_UNSUPPORTED = 7,
	RC_NULL_POINTER = 15, RC_ADDRESS_UNMAPPING_FAIL = 17, RC_INVALID_ADDRESS = 21,
	RC_BAR_NOT_ASSIGNED = 23, RC_EEPROM_INVALID_DATA = 24 };
enum { EE_NOT_PRESENT = 0, EE_PRESENT_VALID = 1, EE_PRESENT_INVALID_DATA = 2, EE_INVALID = 4 };
enum { PORT_UPSTREAM = 5, PORT_DOWNSTREAM = 6 };
/* PdeDeviceFamily ordinals of 002, reported in britetorFamily */
enum { FAMILY_VEGA = 0, FAMILY_DENEB = 6 };
/* CRC status returned by pde_cam_eeprom_crc_get */
enum { CRC_INVALID = 0, CRC_VALID = 1, CRC_UNSUPPORTED = 2 };

typedef struct { uint8_t major, minor, rev; } rev_info_t;
typedef struct { rev_info_t api, driver; } pde_revision_t;
typedef struct { uint16_t ApiLibrary, Software, Firmware, Hardware, SwReqByFw, FwReqBySw, ApiReqBySw; } i2c_version_t;
typedef struct { uint16_t I2cPort, SlaveAddr; uint32_t ClockRate; } i2c_props_t;
typedef struct { uint16_t deviceId, vendorId; uint8_t revisionId; int32_t type, dev_type; } chip_type_t;
typedef struct {
	uint32_t bus, slot, function, VendorId, DeviceId, SubVendorId, SubDeviceId, Revision, DeviceNumber;
	int32_t headerType, isSubordinate;
	uint32_t address;
	int32_t isI2cDevice;
	chip_type_t chipType;
	int32_t ntPortType;
	uint32_t deviceHandle, ntPortNum, britetorFamily, britetorPort;
	int32_t DeviceMode;
} device_key_t;
typedef struct {
	uint8_t PortType, PortNumber, LinkWidth, MaxLinkWidth, LinkSpeed, MaxLinkSpeed;
	uint32_t Bus, Function, Slot, MaxPayloadSize;
} port_info_t;
typedef struct { uint32_t BarValue; uint64_t Physical, Size; int32_t bIoSpace, bPrefetchable, b64bit; } bar_props_t;

_Static_assert(sizeof(device_key_t) == 92 && offsetof(device_key_t, chipType) == 52
	&& offsetof(device_key_t, deviceHandle) == 72 && offsetof(device_key_t, DeviceMode) == 88, "key layout");
_Static_assert(sizeof(chip_type_t) == 16 && offsetof(chip_type_t, type) == 8, "chip type layout");
_Static_assert(sizeof(port_info_t) == 24 && offsetof(port_info_t, Bus) == 8, "port info layout");
_Static_assert(sizeof(bar_props_t) == 40 && offsetof(bar_props_t, bIoSpace) == 24, "bar layout");
_Static_assert(sizeof(i2c_props_t) == 8 && sizeof(i2c_version_t) == 14 && sizeof(pde_revision_t) == 6, "sizes");

#define VENDOR 0x10B5
#define NBLOCKS 32			/* BAR0 = 32 blocks of 4 KB */
#define BAR_SIZE (NBLOCKS * 0x1000)
#define EE_DWORDS 1024
#define NPORTS 4			/* port 0 upstream, then 3 downstream */
#define NCHIPS 2
#define NFUNCS (NCHIPS * NPORTS)
#define STATION_SIZE 0x8000		/* BAR0 bytes of a station */
#define NSTATIONS (BAR_SIZE / STATION_SIZE)
#define AHB_INDEX(quad, module, reg) ((quad) << 13 | (module) << 9 | (reg))

typedef struct { uint8_t num, max_width, width, max_speed, speed, sec, sub; } port_def_t;	/* sec, sub: its buses */
typedef struct {
	uint16_t dev_id; uint8_t rev; uint32_t family; int crc;
	uint32_t ports_per_station, bar0, bus, mps_sup, mps_enc, i2c_addr;
	port_def_t port[NPORTS];
} chip_def_t;

static const chip_def_t defs[NCHIPS] = {
	{ 0x8532, 0xBC, FAMILY_VEGA, 1, 8, 0xFE800000, 0, 1, 1, 0,
		{ { 0, 8, 8, 1, 1, 1, 8 }, { 1, 4, 4, 1, 1, 2, 6 }, { 2, 2, 1, 1, 1, 7, 7 }, { 3, 2, 0, 1, 1, 8, 8 } } },
	{ 0x8624, 0xBB, FAMILY_DENEB, 0, 4, 0xFE600000, 2, 2, 1, 0x38,
		{ { 0, 4, 4, 2, 2, 3, 6 }, { 1, 4, 4, 2, 2, 4, 4 }, { 5, 4, 2, 2, 1, 5, 5 }, { 6, 4, 4, 2, 2, 6, 6 } } },
};

typedef struct {
	uint16_t type_id, type_ven; uint8_t type_rev;	/* reported chip type */
	int mapped;
	uint32_t mmap[NBLOCKS * 1024];	/* BAR0; block p = config space of port p */
	uint32_t ee[EE_DWORDS];
	uint8_t ahb[NSTATIONS][0x8000];	/* AHB space of each station */
} chip_t;

typedef struct { int chip, port; uint32_t bus, slot, rid; } func_t;

static chip_t chips[NCHIPS];
static func_t funcs[NFUNCS];	/* handles: 0..NCHIPS-1 the chips (their port 0), then the downstream ports */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

#define CFG(c, k) (&chips[c].mmap[defs[c].port[k].num * 1024u])
#define REG(c, k, off) (CFG(c, k)[(off) / 4])

static uint32_t crc_add(uint32_t crc, uint32_t value)
{
	/* PdeEepromCrcCalculator.DoCalculation of 002 */
	for (int i = 0; i < 32; i++) {
		uint32_t y = (crc ^ (value << i)) & 0x80000000u;
		crc = (crc << 1) ^ (y ? 0xDB710641u : 0);
	}
	return crc;
}

static uint16_t ee_addr(const chip_def_t *d, uint32_t csr)
{
	uint32_t port = csr / 0x1000, station = port / d->ports_per_station;

	if (d->family == FAMILY_VEGA)
		return (uint16_t)(csr >> 2);
	return (uint16_t)(((csr >> 2) & 0x3FF) | (port % d->ports_per_station) << 10 | station << 13);
}

/* the CRC DWORD of a fixed-address image (the chips with a CRC) follows the four 256-byte port headers */
static int ee_crc_index(const chip_t *c)
{
	(void)c;
	return 0x100;
}

static uint32_t ee_crc(const chip_t *c, int n)
{
	uint32_t crc = 0xFFFFFFFFu;

	for (int i = 0; i < n; i++)
		crc = crc_add(crc, c->ee[i]);
	return crc;
}

static void build_config(int ci, int k)
{
	const chip_def_t *d = &defs[ci];
	const port_def_t *p = &d->port[k];
	int up = (k == 0);
	uint32_t pri = up ? d->bus : d->port[0].sec, sec = p->sec, sub = p->sub;

	REG(ci, k, 0x00) = (uint32_t)d->dev_id << 16 | VENDOR;
	REG(ci, k, 0x04) = 0x00100007;			/* capability list; memory, I/O, bus master */
	REG(ci, k, 0x08) = 0x06040000 | d->rev;		/* PCI-to-PCI bridge */
	REG(ci, k, 0x0C) = 0x00010000;			/* header type 1 */
	REG(ci, k, 0x10) = up ? d->bar0 : 0;
	REG(ci, k, 0x18) = sub << 16 | sec << 8 | pri;
	REG(ci, k, 0x1C) = 0x000001F1;
	REG(ci, k, 0x20) = 0x0000FFF0;
	REG(ci, k, 0x24) = 0x0001FFF1;
	REG(ci, k, 0x34) = 0x40;
	REG(ci, k, 0x3C) = 0x000001FF;
	REG(ci, k, 0x40) = 0x00034801;			/* power management, next 0x48 */
	REG(ci, k, 0x44) = 0x00000008;
	REG(ci, k, 0x48) = 0x00806805;			/* MSI, 64-bit, next 0x68 */
	REG(ci, k, 0x68) = (up ? 0x0052u : 0x0162u) << 16 | 0x0010;	/* PCI Express v2, last */
	REG(ci, k, 0x6C) = 0x00008000 | d->mps_sup;
	REG(ci, k, 0x70) = 0x2000 | d->mps_enc << 5 | 0x10;
	REG(ci, k, 0x74) = (uint32_t)p->num << 24 | (up ? 0 : 1u << 20) | 3u << 10 | p->max_width << 4 | p->max_speed;
	REG(ci, k, 0x78) = (0x1000u | (!up && p->width ? 0x2000u : 0) | p->width << 4 | p->speed) << 16;
	REG(ci, k, 0x80) = (!up && p->width) ? 0x00400000 : 0;	/* presence detected */
	REG(ci, k, 0x98) = p->max_speed;
	REG(ci, k, 0x100) = 0x13810001;			/* AER, next 0x138 */
	REG(ci, k, 0x10C) = 0x00062030;
	REG(ci, k, 0x114) = 0x00002000;
	REG(ci, k, 0x118) = 0x000000A0;
	REG(ci, k, 0x138) = 0x00010003;			/* device serial number, last */
	REG(ci, k, 0x13C) = 0xC0DE0000 | ci << 8 | p->num;
	REG(ci, k, 0x140) = (uint32_t)VENDOR << 16 | d->dev_id;
}

static void build_eeprom(int ci)
{
	chip_t *c = &chips[ci];
	const chip_def_t *d = &defs[ci];
	uint8_t img[EE_DWORDS * 4];
	uint32_t n = 4;

	if (d->crc) {
		/* fixed-address image: DWORD 0x40 * k + n is register 4n of port k, then the CRC */
		for (int k = 0; k < NPORTS; k++)
			for (int i = 0; i < 0x40; i++)
				c->ee[0x40 * k + i] = CFG(ci, k)[i];
		for (int i = 0x101; i < EE_DWORDS; i++)
			c->ee[i] = 0xFFFFFFFFu;
		c->ee[ee_crc_index(c)] = ee_crc(c, ee_crc_index(c));
		return;
	}
	memset(img, 0xFF, sizeof img);
	for (int k = 0; k < NPORTS; k++) {
		uint32_t csr = d->port[k].num * 0x1000u + (k == 0 ? 0x6C : 0x7C);
		uint32_t val = k == 0 ? 0x00008000 | d->mps_sup : (uint32_t)d->port[k].num << 19;	/* slot number */
		uint16_t addr = ee_addr(d, csr);

		c->mmap[csr / 4] = val;
		img[n++] = addr & 0xFF;
		img[n++] = addr >> 8;
		for (int b = 0; b < 4; b++)
			img[n++] = (val >> (8 * b)) & 0xFF;
	}
	img[0] = 0x5A;
	img[1] = 0;
	img[2] = (n - 4) & 0xFF;
	img[3] = (n - 4) >> 8;
	for (int i = 0; i < EE_DWORDS; i++)
		c->ee[i] = img[4 * i] | img[4 * i + 1] << 8 | img[4 * i + 2] << 16 | (uint32_t)img[4 * i + 3] << 24;
}

/* per lane of each station: Rx EQ status, Tx EQ data and the eye opening per phase step */
static void build_ahb(int ci)
{
	for (int s = 0; s < NSTATIONS; s++)
		for (int q = 0; q < 4; q++)
			for (int l = 0; l < 4; l++) {
				uint8_t *ahb = chips[ci].ahb[s];
				int m = 1 + l, lane = 16 * s + 4 * q + l;
				int h = 100 - 3 * (lane % 8), w = 8 + lane % 5;

				ahb[AHB_INDEX(q, m, 0x60)] = 4 + lane % 8;
				ahb[AHB_INDEX(q, m, 0x61)] = 0x10 + lane;
				ahb[AHB_INDEX(q, m, 0x62)] = 0x08 + lane % 4;
				ahb[AHB_INDEX(q, m, 0x70)] = 2 + lane % 3;
				ahb[AHB_INDEX(q, m, 0x71)] = 0x30 - lane % 5;
				ahb[AHB_INDEX(q, m, 0x72)] = 6 + lane % 4;
				for (int i = 0; i < 32; i++) {
					int d = i - 16;

					ahb[AHB_INDEX(q, m, 0x80 + i)] = d * d < w * w ? h - h * d * d / (w * w) : 0;
				}
			}
}

/* the lane status of a Vega chip: a bit per lane that is up, lanes 8-15 at bits 16-23 */
static uint32_t lane_status(int ci)
{
	uint32_t bits = 0, lane = 0;

	for (int k = 0; k < NPORTS; lane += defs[ci].port[k++].max_width)
		for (uint32_t i = lane; i < lane + defs[ci].port[k].width; i++)
			bits |= 1u << (i < 8 ? i : i + 8);
	return bits;
}

__attribute__((constructor)) static void init_system(void)
{
	int h = NCHIPS;

	for (int ci = 0; ci < NCHIPS; ci++) {
		const chip_def_t *d = &defs[ci];

		memset(chips[ci].mmap, 0xFF, sizeof chips[ci].mmap);
		chips[ci].type_id = d->dev_id;
		chips[ci].type_ven = VENDOR;
		chips[ci].type_rev = d->rev;
		for (int k = 0; k < NPORTS; k++) {
			func_t *f = &funcs[k == 0 ? ci : h++];

			memset(CFG(ci, k), 0, 0x1000);
			build_config(ci, k);
			f->chip = ci;
			f->port = k;
			f->bus = k == 0 ? d->bus : d->port[0].sec;
			f->slot = k == 0 ? 0 : d->port[k].num;
			f->rid = f->bus << 8 | f->slot << 3;
		}
		build_eeprom(ci);
		build_ahb(ci);
		if (d->family == FAMILY_VEGA) {
			/* station 0: ports 0, 1, 2, 3 at x8, x4, x2, x2 */
			REG(ci, 0, 0x224) = 0x8422;
			REG(ci, 0, 0x1F4) = lane_status(ci);
		}
		if (d->family == FAMILY_DENEB) {
			/* stations 0 and 1: two x4 ports each (ports 0, 1 and 5, 6) */
			REG(ci, 0, 0x574) = 0;
			/* probe mode enabled, continuous, trigger on LTSSM state L0, every 2 cycles */
			REG(ci, 0, 0x3E0) = 0x00010313;
			/* probe A: port 1 LTSSM state; probe B: port 5 Rx state */
			REG(ci, 0, 0x3E4) = 0x00150001;
		}
	}
}

static func_t *func_of(uint32_t handle)
{
	return handle < NFUNCS ? &funcs[handle] : NULL;
}

static int32_t word_access(uint32_t *base, uint32_t size, uint32_t offset, uint32_t *reg, int write)
{
	if (reg == NULL)
		return RC_NULL_POINTER;
	if (offset >= size || (offset & 3))
		return RC_INVALID_ADDRESS;
	if (write)
		base[offset / 4] = *reg;
	else
		*reg = base[offset / 4];
	return RC_SUCCESS;
}

static int32_t config_access(uint32_t handle, uint32_t offset, uint32_t *reg, int write)
{
	func_t *f = func_of(handle);
	int32_t rc;

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	pthread_mutex_lock(&lock);
	rc = word_access(CFG(f->chip, f->port), 0x1000, offset, reg, write);
	pthread_mutex_unlock(&lock);
	return rc;
}

static int32_t mmap_access(uint32_t handle, uint32_t offset, uint32_t *reg, int write)
{
	func_t *f = func_of(handle);
	chip_t *c;
	int32_t rc;

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	c = &chips[f->chip];
	pthread_mutex_lock(&lock);
	rc = word_access(c->mmap, BAR_SIZE, offset, reg, write);
	if (rc == RC_SUCCESS && write && (offset & 0xFFF) == 0xBFC) {
		uint32_t v = *reg, idx = (v >> 8) & 0x7FFF;
		uint8_t *ahb = c->ahb[offset / STATION_SIZE];

		if (v & 0x800000)
			ahb[idx] = v & 0xFF;
		c->mmap[offset / 4] = (v & ~0xFFu) | ahb[idx];
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

static int32_t eeprom_access(uint32_t handle, uint32_t index, uint32_t *value, int write)
{
	func_t *f = func_of(handle);
	int32_t rc;

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	if (index >= EE_DWORDS)
		return RC_INVALID_ADDRESS;
	pthread_mutex_lock(&lock);
	rc = word_access(chips[f->chip].ee, EE_DWORDS * 4, index * 4, value, write);
	pthread_mutex_unlock(&lock);
	return rc;
}

static void fill_key(uint32_t handle, device_key_t *key)
{
	const func_t *f = &funcs[handle];
	const chip_t *c = &chips[f->chip];
	const chip_def_t *d = &defs[f->chip];

	memset(key, 0, sizeof *key);
	key->bus = f->bus;
	key->slot = f->slot;
	key->function = 0;
	key->VendorId = VENDOR;
	key->DeviceId = d->dev_id;
	key->SubVendorId = VENDOR;
	key->SubDeviceId = d->dev_id;
	key->Revision = d->rev;
	key->DeviceNumber = handle;
	key->headerType = 1;
	key->isSubordinate = f->port != 0;
	key->chipType.deviceId = c->type_id;
	key->chipType.vendorId = c->type_ven;
	key->chipType.revisionId = c->type_rev;
	key->deviceHandle = handle;
	key->britetorFamily = d->family;
	key->britetorPort = d->port[f->port].num;
	key->DeviceMode = f->port == 0 ? PORT_UPSTREAM : PORT_DOWNSTREAM;
}

static const chip_def_t *def_by_id(uint32_t device_id)
{
	for (int ci = 0; ci < NCHIPS; ci++)
		if (defs[ci].dev_id == device_id || chips[ci].type_id == device_id)
			return &defs[ci];
	return NULL;
}

EXPORT int32_t pdecam_get_revision_info(pde_revision_t *rev)
{
	if (rev == NULL)
		return RC_NULL_POINTER;
	rev->api = (rev_info_t){ 1, 0, 0 };
	rev->driver = (rev_info_t){ 1, 0, 0 };
	return RC_SUCCESS;
}

EXPORT int32_t pdecam_i2c_scan_for_device(i2c_props_t props)
{
	for (int ci = 0; ci < NCHIPS; ci++)
		if (props.I2cPort == 0 && defs[ci].i2c_addr != 0 && props.SlaveAddr == defs[ci].i2c_addr)
			return RC_SUCCESS;
	return RC_DEVICE_NOT_FOUND;
}

EXPORT uint32_t pdecam_get_number_of_devices(int32_t dev_type)
{
	return dev_type == 0 ? NCHIPS : 0;	/* BRITETOR_PEX_DEVICE */
}

EXPORT int32_t pdecam_get_device_key(uint32_t handle, device_key_t *key)
{
	if (key == NULL)
		return RC_NULL_POINTER;
	if (func_of(handle) == NULL)
		return RC_DEVICE_NOT_FOUND;
	pthread_mutex_lock(&lock);
	fill_key(handle, key);
	pthread_mutex_unlock(&lock);
	return RC_SUCCESS;
}

EXPORT int32_t pdecam_pci_register_read(uint32_t handle, uint32_t offset, uint32_t *reg)
{
	return config_access(handle, offset, reg, 0);
}

EXPORT int32_t pdecam_pci_register_write(uint32_t handle, uint32_t offset, uint32_t reg)
{
	return config_access(handle, offset, &reg, 1);
}

EXPORT int32_t pdecam_port_config_read(uint32_t handle, uint32_t offset, uint32_t *reg)
{
	return config_access(handle, offset, reg, 0);
}

EXPORT int32_t pdecam_port_config_write(uint32_t handle, uint32_t offset, uint32_t reg)
{
	return config_access(handle, offset, &reg, 1);
}

EXPORT int32_t pdecam_mmap_register_read(uint32_t handle, uint32_t offset, uint32_t *reg)
{
	return mmap_access(handle, offset, reg, 0);
}

EXPORT int32_t pdecam_mmap_register_write(uint32_t handle, uint32_t offset, uint32_t reg)
{
	return mmap_access(handle, offset, &reg, 1);
}

EXPORT int32_t pdecam_eeprom_present(uint32_t handle, int32_t *rc)
{
	func_t *f = func_of(handle);
	int32_t status;

	if (rc != NULL)
		*rc = f == NULL ? RC_DEVICE_NOT_FOUND : RC_SUCCESS;
	if (f == NULL)
		return EE_INVALID;
	pthread_mutex_lock(&lock);
	if (defs[f->chip].crc)
		status = chips[f->chip].ee[0] != 0xFFFFFFFFu ? EE_PRESENT_VALID : EE_PRESENT_INVALID_DATA;
	else
		status = (chips[f->chip].ee[0] & 0xFF) == 0x5A ? EE_PRESENT_VALID : EE_PRESENT_INVALID_DATA;
	pthread_mutex_unlock(&lock);
	return status;
}

EXPORT int32_t pdecam_eeprom_probe(uint32_t handle, int32_t *rc)
{
	if (rc != NULL)
		*rc = func_of(handle) == NULL ? RC_DEVICE_NOT_FOUND : RC_SUCCESS;
	return func_of(handle) != NULL;
}

EXPORT int32_t pdecam_eeprom_read(uint32_t handle, uint32_t offset, uint32_t *value)
{
	return eeprom_access(handle, offset, value, 0);
}

EXPORT int32_t pdecam_eeprom_write(uint32_t handle, uint32_t offset, uint32_t value)
{
	return eeprom_access(handle, offset, &value, 1);
}

EXPORT int32_t pde_cam_eeprom_crc_udpdate(uint32_t handle, uint32_t *crc, int32_t update_eeprom)
{
	func_t *f = func_of(handle);
	int32_t rc = RC_SUCCESS;
	int n;

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	if (crc == NULL)
		return RC_NULL_POINTER;
	if (!defs[f->chip].crc)
		return RC_UNSUPPORTED;
	pthread_mutex_lock(&lock);
	n = ee_crc_index(&chips[f->chip]);
	if (n < 0)
		rc = RC_EEPROM_INVALID_DATA;
	else {
		*crc = ee_crc(&chips[f->chip], n);
		if (update_eeprom)
			chips[f->chip].ee[n] = *crc;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

EXPORT int32_t pde_cam_eeprom_crc_get(uint32_t handle, uint32_t *crc, uint32_t *status)
{
	func_t *f = func_of(handle);
	int32_t rc = RC_SUCCESS;
	int n;

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	if (crc == NULL || status == NULL)
		return RC_NULL_POINTER;
	*status = CRC_UNSUPPORTED;
	if (!defs[f->chip].crc)
		return RC_UNSUPPORTED;
	pthread_mutex_lock(&lock);
	n = ee_crc_index(&chips[f->chip]);
	if (n < 0)
		rc = RC_EEPROM_INVALID_DATA;
	else {
		*crc = chips[f->chip].ee[n];
		*status = *crc == ee_crc(&chips[f->chip], n) ? CRC_VALID : CRC_INVALID;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

EXPORT int32_t pdecam_get_port_info(uint32_t handle, int32_t refresh, port_info_t *info)
{
	func_t *f = func_of(handle);
	uint32_t cap, linkcap, link, devctl;

	(void)refresh;	/* always read from the registers */
	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	if (info == NULL)
		return RC_NULL_POINTER;
	pthread_mutex_lock(&lock);
	cap = REG(f->chip, f->port, 0x68);
	devctl = REG(f->chip, f->port, 0x70);
	linkcap = REG(f->chip, f->port, 0x74);
	link = REG(f->chip, f->port, 0x78);
	pthread_mutex_unlock(&lock);
	info->PortType = (cap >> 20) & 0xF;
	info->PortNumber = defs[f->chip].port[f->port].num;
	info->LinkWidth = (link >> 20) & 0x3F;
	info->MaxLinkWidth = (linkcap >> 4) & 0x3F;
	info->LinkSpeed = (link >> 16) & 0xF;
	info->MaxLinkSpeed = linkcap & 0xF;
	info->Bus = f->bus;
	info->Function = 0;
	info->Slot = f->slot;
	info->MaxPayloadSize = 128u << ((devctl >> 5) & 7);
	return RC_SUCCESS;
}

/* BAR0 of an upstream port is the chip's register window; no other BAR is assigned */
static int32_t bar_of(uint32_t handle, uint32_t bar_index, uint32_t *value)
{
	func_t *f = func_of(handle);

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	if (bar_index > 5)
		return RC_BAD_PARAMETER;
	if (f->port != 0 || bar_index != 0)
		return RC_BAR_NOT_ASSIGNED;
	pthread_mutex_lock(&lock);
	*value = REG(f->chip, 0, 0x10);
	pthread_mutex_unlock(&lock);
	return RC_SUCCESS;
}

EXPORT int32_t pdecam_get_bar_properties(uint32_t handle, uint32_t bar_index, bar_props_t *props)
{
	uint32_t value = 0;
	int32_t rc;

	if (props == NULL)
		return RC_NULL_POINTER;
	memset(props, 0, sizeof *props);
	rc = bar_of(handle, bar_index, &value);
	if (rc == RC_SUCCESS) {
		props->BarValue = value;
		props->Physical = value & ~0xFu;
		props->Size = BAR_SIZE;
	}
	return rc;
}

EXPORT int32_t pdecam_pci_bar_map(uint32_t handle, uint32_t bar_index, uint32_t *va)
{
	uint32_t value;
	int32_t rc;

	if (va == NULL)
		return RC_NULL_POINTER;
	rc = bar_of(handle, bar_index, &value);
	if (rc == RC_SUCCESS) {
		pthread_mutex_lock(&lock);
		chips[funcs[handle].chip].mapped = 1;
		pthread_mutex_unlock(&lock);
		*va = 0x40000000u + (uint32_t)funcs[handle].chip * 0x01000000u;	/* a token, not memory */
	}
	return rc;
}

EXPORT int32_t pdecam_pci_bar_unmap(uint32_t handle, uint32_t va)
{
	func_t *f = func_of(handle);
	int32_t rc = RC_ADDRESS_UNMAPPING_FAIL;

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	pthread_mutex_lock(&lock);
	if (chips[f->chip].mapped && va == 0x40000000u + (uint32_t)f->chip * 0x01000000u) {
		chips[f->chip].mapped = 0;
		rc = RC_SUCCESS;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

EXPORT int32_t pdecam_fetch_rid(uint32_t handle, int32_t read, uint32_t *req_id)
{
	func_t *f = func_of(handle);

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	if (req_id == NULL)
		return RC_NULL_POINTER;
	pthread_mutex_lock(&lock);
	if (read)
		*req_id = f->rid;
	else
		f->rid = *req_id & 0xFFFF;
	pthread_mutex_unlock(&lock);
	return RC_SUCCESS;
}

EXPORT int32_t pdecam_set_device_type(uint32_t handle, device_key_t *key)
{
	func_t *f = func_of(handle);
	chip_t *c;

	if (f == NULL)
		return RC_DEVICE_NOT_FOUND;
	if (key == NULL)
		return RC_NULL_POINTER;
	c = &chips[f->chip];
	pthread_mutex_lock(&lock);
	if (key->chipType.deviceId == 0 && key->chipType.vendorId == 0 && key->chipType.revisionId == 0) {
		c->type_id = defs[f->chip].dev_id;
		c->type_ven = VENDOR;
		c->type_rev = defs[f->chip].rev;
	} else {
		c->type_id = key->chipType.deviceId;
		c->type_ven = key->chipType.vendorId;
		c->type_rev = key->chipType.revisionId;
	}
	fill_key(handle, key);
	pthread_mutex_unlock(&lock);
	return RC_SUCCESS;
}

EXPORT int32_t pdecam_get_i2c_version(uint16_t i2c_port, i2c_version_t *version)
{
	if (version == NULL)
		return RC_NULL_POINTER;
	if (i2c_port != 0)
		return RC_DEVICE_NOT_FOUND;
	*version = (i2c_version_t){ 0x0100, 0x0100, 0x0100, 0x0100, 0x0100, 0x0100, 0x0100 };
	return RC_SUCCESS;
}

/* the keys of the chip's downstream port functions; none below a downstream port */
EXPORT int32_t pdecam_get_subordinate_device_keys(uint32_t handle, device_key_t *keys, uint32_t *num)
{
	func_t *f = func_of(handle);
	uint32_t n = 0;

	if (num == NULL || keys == NULL)
		return RC_NULL_POINTER;
	if (f == NULL) {
		*num = 0;
		return RC_DEVICE_NOT_FOUND;
	}
	pthread_mutex_lock(&lock);
	for (uint32_t h = NCHIPS; f->port == 0 && h < NFUNCS && n < *num; h++)
		if (funcs[h].chip == f->chip)
			fill_key(h, &keys[n++]);
	pthread_mutex_unlock(&lock);
	*num = n;
	return RC_SUCCESS;
}

EXPORT int32_t pdecam_get_ports(uint32_t device_id, uint32_t *ports, uint32_t *num_ports)
{
	const chip_def_t *d = def_by_id(device_id);
	uint32_t n = 0;

	if (ports == NULL || num_ports == NULL)
		return RC_NULL_POINTER;
	for (int k = 0; d != NULL && k < NPORTS && n < *num_ports; k++)
		ports[n++] = d->port[k].num;
	*num_ports = n;
	return d == NULL ? RC_DEVICE_NOT_FOUND : RC_SUCCESS;
}

EXPORT int32_t pdecam_get_num_stations(uint32_t device_id, uint32_t *num_stations)
{
	const chip_def_t *d = def_by_id(device_id);

	if (num_stations == NULL)
		return RC_NULL_POINTER;
	*num_stations = d == NULL ? 0 : d->port[NPORTS - 1].num / d->ports_per_station + 1;
	return d == NULL ? RC_DEVICE_NOT_FOUND : RC_SUCCESS;
}
